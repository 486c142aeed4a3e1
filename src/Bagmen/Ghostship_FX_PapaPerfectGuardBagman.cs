/*
 * Runs a shield-timing sequence in which the local player blocks a series of scripted attackers
 * and then one last projectile fired by an NPC. OnInstruction, given IDs 0 to 6, picks a stage in
 * iCutsceneStage and resets iCounter. Update then advances iCounter each frame, spawns
 * AttackingEnemy effects on fixed frames of the current stage, and judges each one against the
 * player's facing and shield timing. Perfect blocks, ordinary blocks and hits each feed a counter
 * that picks the next chat bubble line from the lists filled in OnAdd; the perfect count also
 * decides which dialogue follows stages 1 and 2 and whether stage 3 skips ahead to stage 6.
 * AddFather must run before stage 7, because it stores the NPC and hooks FireProjectile and
 * HeadOnGround into two of its animations, and those drive the final projectile and what follows
 * it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;

namespace Bagmen
{
	/// <summary>
	/// The stage machine lives in iCutsceneStage and iCounter. The other fields are either running
	/// tallies that pick bubble lines and outcomes, or effects that Update moves and fades. Nothing
	/// happens until OnInstruction sets a stage of 0 or above.
	/// </summary>
	public class Ghostship_FX_PapaPerfectGuardBagman : Bagman
	{
		/// <summary>
		/// At -1 Update stays idle, because its whole body is guarded by iCutsceneStage &gt;= 0.
		/// Stages 1 to 11 have branches. OnInstruction 6 sets 100, which matches none of them, so
		/// at that point only the input and enemy handling keep running.
		/// </summary>
		public int iCutsceneStage = -1;

		/// <summary>
		/// Frames since the current stage began. It is incremented once at the top of each active
		/// Update and set back to 0 on every stage change, so every spawn and event frame in the
		/// stage branches counts from the start of its own stage.
		/// </summary>
		public int iCounter;

		public byte byCurDir;

		/// <summary>
		/// Value of iCounter on the frame the player was switched into the shield animation. A
		/// block is perfect when the enemy's judge frame comes fewer than 20 frames after it.
		/// </summary>
		public int iShieldUpAtCounter;

		/// <summary>
		/// Once true, Update skips all shield and movement input for the rest of this object's
		/// life. Only the stage 7 shield press sets it, and only when the father is in animation
		/// 44, 45 or 46.
		/// </summary>
		private bool bPressedFinalShieldButton;

		/// <summary>
		/// Set true when the player is switched into animations 16 to 19, and false when the code
		/// switches to 24 plus direction, either on release or at frame 8 of stage 10.
		/// </summary>
		public bool bShieldUp;

		/// <summary>
		/// Running total of perfect blocks over all stages; nothing here resets it. It indexes
		/// lsPGStrings. After stage 1 it is compared with 3, after stage 2 its growth since
		/// iPerfectsAfterRound1 is compared with 3, and after stage 3 it is compared with 12.
		/// </summary>
		public int iSuccessfulGuards;

		/// <summary>
		/// Count of blocks made facing the right way but too late. It only rotates through
		/// lsIGStrings, so the fourth such block uses index 3 % 3 = 0 again.
		/// </summary>
		public int iRegularGuards;

		/// <summary>
		/// Count of attacks that landed. Like the other counters it rotates through its list: the
		/// fourth hit shows lsHitStrings[3 % 3], the first entry again.
		/// </summary>
		public int iHits;

		/// <summary>
		/// Snapshot of iSuccessfulGuards taken at frame 300 of stage 1, so that the end of stage 2
		/// can count only the perfects made during stage 2.
		/// </summary>
		public int iPerfectsAfterRound1;

		/// <summary>
		/// Number of bubbles spawned so far. SpawnBubble increments it first, then passes true for
		/// odd values and false for even ones as the bubble's third argument, so consecutive
		/// bubbles alternate that flag.
		/// </summary>
		public int iBubbles;

		public int iHoleAppear;

		/// <summary>
		/// Cube projectile effect. OnAdd creates it hidden, FireProjectile places and reveals it,
		/// stages 9 and 10 move it, and frame 8 of stage 10 hides it again.
		/// </summary>
		public SortedAnimated xProjectileLMAO;

		/// <summary>
		/// Large static hole sprite. It is loaded invisible in OnAdd, made fully visible by
		/// instruction 4 and faded out by HeadOnGround.
		/// </summary>
		public StaticEnvironment xHole;

		/// <summary>
		/// Bubble text IDs for perfect blocks, filled in OnAdd. The counters index these lists
		/// modulo Count, so an empty list would make the int modulo throw a DivideByZeroException.
		/// </summary>
		public List<string> lsPGStrings = new List<string>();
		public List<string> lsIGStrings = new List<string>();
		public List<string> lsHitStrings = new List<string>();

		/// <summary>
		/// Attackers spawned by the stage branches and judged in the hitting loop. An entry leaves
		/// the list on a perfect block, when its animation reaches its end, or after 200 of its own
		/// frames, whichever comes first.
		/// </summary>
		public List<AttackingEnemy> lxFakeEnemies = new List<AttackingEnemy>();

		/// <summary>
		/// Looping charge cue started at frame 140 of stage 7. It is kept so the final shield press
		/// can stop it, and set to null afterwards so Stop is called only once.
		/// </summary>
		public SoundSystem.CueWrapper cueChargeSound;

		/// <summary>
		/// The NPC passed to AddFather. Stages 7 to 11 and the final shield press read its
		/// transform and animation, so AddFather has to come before instruction 5.
		/// </summary>
		private NPC xFather;

		/// <summary>
		/// One attacker: its effect, its own frame counter (starting at 0 and raised by the hitting
		/// loop), the counter value at which it is judged, and the direction it attacks in.
		/// </summary>
		public class AttackingEnemy
		{
			public SortedAnimated xEffect;

			public int iCounter;

			/// <summary>
			/// Judge frame on the enemy's own counter. The enemy is added after the hitting loop
			/// has run for that frame, so one spawned at stage frame S is judged at stage frame S
			/// plus this value: for the first stage 1 attacker, 30 + 55 = 85.
			/// </summary>
			public int iAttackCheckOn;

			/// <summary>
			/// Attack direction, 0 to 3. The player blocks by facing the opposite direction,
			/// (byAttackDir + 2) % 4, so attack 1 needs facing 3 and attack 3 needs facing 1.
			/// </summary>
			public byte byAttackDir;

			public AttackingEnemy(SortedAnimated xEffect, byte byAttackDir, int iAttackCheckOn)
			{
				this.xEffect = xEffect;
				this.iAttackCheckOn = iAttackCheckOn;
				this.byAttackDir = byAttackDir;
			}
		}

		/// <summary>
		/// Stores the NPC and sets the event delegate on the first instruction of its animations 55
		/// and 57. FireProjectile and HeadOnGround therefore run when those animations reach that
		/// event, not from Update. Both animations must exist and have at least one instruction, or
		/// the dictionary or list lookup throws.
		/// </summary>
		public void AddFather(NPC xDada)
		{
			this.xFather = xDada;

			// Animation 55's event is the only place in this class that moves stage 8 on to stage
			// 9, through FireProjectile.
			this.xFather.xRenderComponent.dixAnimations[55].lxAnimationInstructions[0].xEvent.xDelegateFunction = this.FireProjectile;
			this.xFather.xRenderComponent.dixAnimations[57].lxAnimationInstructions[0].xEvent.xDelegateFunction = this.HeadOnGround;
		}

		/// <summary>
		/// Runs from the father's animation 55 event. It reveals the cube 3 right of and 12 below
		/// the father, switches to stage 9 with the counter at 0 so Update starts moving the cube,
		/// throws four particles and stops the song.
		/// </summary>
		public void FireProjectile()
		{
			Vector2 pos = this.xFather.xTransform.v2Pos + new Vector2(3, 12);

			// The cube was registered in OnAdd at alpha 0, so here it only needs to become visible
			// and be placed; no new effect is created.
			this.xProjectileLMAO.xRenderComponent.fAlpha = 1;

			this.xProjectileLMAO.xTransform.v2Pos = pos;

			this.iCutsceneStage = 9;
			this.iCounter = 0;

			// Each direction is normalised and then given a random speed of 4 to 6. For example
			// (0.3, 1) becomes about (0.29, 0.96) before scaling. The small X values fan the four
			// particles slightly to each side of positive Y, starting 3 above the cube.
			List<Vector2> lv2Particles = new List<Vector2>
			{
				new Vector2(-0.1f, 1f),
				new Vector2(-0.3f, 1f),
				new Vector2(0.1f, 1f),
				new Vector2(0.3f, 1f),
			};

			for (int i = 0; i < lv2Particles.Count; i++)
			{
				Vector2 v2Dir = Utility.Normalize(lv2Particles[i]);

				Program.game._EffectMaster_AddEffect(
					new _Effect_MovingAnimated(
						pos + new Vector2(0, -3),
						SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall,
						v2Dir * ((4.0f + ((float)CAS.RandomInVisual.NextDouble() * 2.0f))),
						40,
						10,
                        0.9f));
			}

			// The song stops on the same frame the cube appears, before Update runs stage 9.
			Program.game.xSoundSystem.StopSong(60);
		}

		/// <summary>
		/// Runs from the father's animation 57 event. It clears the cutscene break, plays the floor
		/// impact cue at the father, configures and starts the zoom effect, asks the watcher
		/// registered as "wa" to replace textures, shakes the camera and fades the hole out. If
		/// "wa" holds another type, the as-cast yields null and the call throws.
		/// </summary>
		public void HeadOnGround()
        {
			// back to normal
			Program.game.xCutsceneMaster.bBreak = false;

			Program.game.xSoundSystem.PlayCue("DadShieldHitsFloor", xFather.xTransform.v2Pos);

			// These five zoom settings are written on every call, before Enter starts the effect
			// at (272, 123).
			Program.game.xRenderMaster.xCoolZoomControls.iFadeOutAt = 40;
			Program.game.xRenderMaster.xCoolZoomControls.iDelayBetween = 5;
			Program.game.xRenderMaster.xCoolZoomControls.iSurvivePerThing = 30;
			Program.game.xRenderMaster.xCoolZoomControls.fScaleLength = 0.4f;
			Program.game.xRenderMaster.xCoolZoomControls.fMaxAlpha = 0.2f;
			Program.game.xRenderMaster.xCoolZoomControls.Enter(new Vector2(272, 123), 2, 5, 50, 2, 0.3f, 0.1f, 0f);

			(Program.game.xLevelMaster.dsxNamedEntities["wa"] as Watchers.SpookingtonTextureReplacementWatcher).ReplaceTextures();

			// Shake 30 sits between the 26 used when the cube hits the shield and the 40 used when
			// it bursts.
			CAS.Camera.SetShake(30);

			// The hole sprite shown by instruction 4 fades from alpha 1 to 0 through a watcher, so
			// it disappears gradually rather than in one frame.
			Program.game._EntityMaster_AddWatcher(
				new Watchers.FadeOutRenderComponent(
					this.xHole.xRenderComponent,
					4,
					1f,
					0f),
				true);
		}

		/// <summary>
		/// Prepares everything the sequence needs before any instruction arrives: it clears the
		/// "popafin" flag that instruction 0 sets, loads the hole and the cube hidden, and fills
		/// the three bubble lists.
		/// </summary>
		public override void OnAdd()
		{
			Program.game.xGameSessionData.hsActiveStringFlags.Remove("popafin");

			// Hole position is (16*12+12, 8*17+7) = (204, 143). Alpha 0 keeps it invisible until
			// instruction 4 sets it to 1.
			this.xHole = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/ZoneX/Fint/holebig", new Vector2(16 * 12 + 12, 8 * 17 + 7), Vector2.Zero, 0f);
			this.xHole.xRenderComponent.fAlpha = 0;

			Animation xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Season Change/Summer Wizard/Attack/Projectile/Cube"), new Vector2(11, 12), 4, 6, 22, 23, 0, 0, 6, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);
			// The cube is built as a looping chameleon effect at (324, 122) and registered with
			// the effect master right away at alpha 0; FireProjectile moves it before showing it.
			SortedAnimated xParticle = SortedAnimated.CreateChameleon(new Vector2(324, 122), xAnim);
			xParticle.xRenderComponent.fAlpha = 0f;
			Program.game._EffectMaster_AddEffect(xParticle);

			this.xProjectileLMAO = xParticle;

			// List order sets the rotation: the n-th perfect block, counting from 0, shows entry n
			// % 4, so the fifth one repeats the first line.
			lsPGStrings.Add("Spookington_DadPerfectGuard_Success01");
			lsPGStrings.Add("Spookington_DadPerfectGuard_Success02");
			lsPGStrings.Add("Spookington_DadPerfectGuard_Success03");
			lsPGStrings.Add("Spookington_DadPerfectGuard_Success04");

			// Three lines for late blocks, shown in order and wrapping after the third.
			lsIGStrings.Add("Spookington_DadPerfectGuard_NonPerfect01");
			lsIGStrings.Add("Spookington_DadPerfectGuard_NonPerfect02");
			lsIGStrings.Add("Spookington_DadPerfectGuard_NonPerfect03");

			// Three lines for hits, also wrapping after the third.
			lsHitStrings.Add("Spookington_DadPerfectGuard_GetHit01");
			lsHitStrings.Add("Spookington_DadPerfectGuard_GetHit02");
			lsHitStrings.Add("Spookington_DadPerfectGuard_GetHit03");
		}

		/// <summary>
		/// Adds a chat bubble watcher with the given text ID at a fixed point. The point is (20*16,
		/// 11*16+1) = (320, 177) plus the offset (242, 152) - (316, 228) = (-74, -76), giving (246,
		/// 101). The bubble count is raised first, so the first bubble passes true as its third
		/// argument.
		/// </summary>
		public void SpawnBubble(string sTextID)
		{
			iBubbles++;

			Vector2 v2Offset = new Vector2(242, 152) - new Vector2(316, 228);

			Program.game._EntityMaster_AddWatcher(
				new ArbitraryChatBubble(
					new Vector2(20*16, 11*16+1) + v2Offset,
					sTextID,
					iBubbles % 2 == 1,
					130,
					-1,
                    false,
                    true),
				true);
		}

		/// <summary>
		/// Runs every frame but does nothing at stage -1. In order, it advances iCounter, handles
		/// shield and movement input until the final press, ages and judges every fake enemy, and
		/// then runs the current stage's schedule. Because of that order, an enemy spawned by the
		/// schedule is first aged on the next frame.
		/// </summary>
		public override void Update()
		{
			// (14*17+2, 10*17+7) - (17*18+4, 13*17+11) = (240, 177) - (310, 232) = (-70, -55). The
			// stage branches add this to the Rabby, Bloomo, Bee, Boar, Scarecrow and Yeti
			// positions, and use the BrawlBot and Knight positions as given.
			Vector2 v2Offset = new Vector2(14 * 17 + 2, 10 * 17 + 7) - new Vector2(17 * 18 + 4, 13 * 17 + 11);

			if (iCutsceneStage >= 0)
			{
				// Input is read from the menu input helper and applied to the local player's
				// entity; nothing here touches the other players.
				LocalInputHelper xInput = Program.game.xInput_Menu;
				PlayerEntity ent = CAS.LocalPlayer.xEntity;

				iCounter++;

				// Shield and movement input are read only until the final stage 7 press. After it,
				// the player's animation changes only through the scripted switches in stages 9
				// and 10.
				if (!this.bPressedFinalShieldButton)
				{
					// While shield is held and the player is in animations 0 to 3, the player
					// switches to 16 plus the current direction (facing 2 gives 18), and the frame
					// is recorded. This block runs only from animations 0 to 3, so holding the
					// button in the shield animation does not move iShieldUpAtCounter forward.
					if (xInput.Shield.bDown)
					{
						if (Utility.IsWithinRange(ent.xRenderComponent.iActiveAnimation, 0, 3))
						{
							ent.xRenderComponent.SwitchAnimation((ushort)(ent.xRenderComponent.GetCurrentAnimation().byAnimationDirection + 16), Animation.CancelOptions.IgnoreIfPlaying);

							this.bShieldUp = true;
							this.iShieldUpAtCounter = iCounter;

							// press shield on form
							if (this.iCutsceneStage == 7 && ent.byAnimationDirection == 0)
							{
								if (xFather.xRenderComponent.iActiveAnimation == 44)
								{
									this.xFather.xRenderComponent.SwitchAnimation(51);

									this.bPressedFinalShieldButton = true;
									this.iCutsceneStage = 8;
									this.iCounter = 0;
								}
								else if (xFather.xRenderComponent.iActiveAnimation == 45 ||
										 xFather.xRenderComponent.iActiveAnimation == 46)
								{
									this.xFather.xRenderComponent.SwitchAnimation(50);
									this.bPressedFinalShieldButton = true;
									this.iCutsceneStage = 8;
									this.iCounter = 0;
								}

								if (this.cueChargeSound != null)
								{
									this.cueChargeSound.Stop();
									this.cueChargeSound = null;
								}
							}
						}
					}
					else
					{
						// With shield not held, a player in animations 20 to 23 switches to 24
						// plus the current direction (for example 21 becomes 25) and bShieldUp
						// clears. Animations 16 to 19 are not matched here.
						if (Utility.IsWithinRange(ent.xRenderComponent.iActiveAnimation, 20, 23))
						{
							ent.xRenderComponent.SwitchAnimation((ushort)(ent.xRenderComponent.GetCurrentAnimation().byAnimationDirection + 24), Animation.CancelOptions.IgnoreIfPlaying);
							this.bShieldUp = false;
						}

						// Move guard around (remain in shield animation still)
						if (Utility.IsWithinRange(ent.xRenderComponent.iActiveAnimation, 0, 3))
						{
							// The first held direction in the order Up, Right, Down, Left picks
							// animation 0 to 3, so the player turns in place; this code never
							// changes the entity's position. It applies only while the player is
							// already in 0 to 3.
							if (xInput.Up.bDown)
							{
								ent.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
							}
							else if (xInput.Right.bDown)
							{
								ent.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
							}
							else if (xInput.Down.bDown)
							{
								ent.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
							}
							else if (xInput.Left.bDown)
							{
								ent.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
							}
						}
					}
				}

				// Hitting
				for (int i = 0; i < this.lxFakeEnemies.Count; i++)
				{
					// Each entry ages by one frame. On every fourth frame of its own counter (4,
					// 8, 12 and so on) it leaves a ghost image at its current position.
					AttackingEnemy xEnemy = this.lxFakeEnemies[i];

					this.lxFakeEnemies[i].iCounter++;
					if (this.lxFakeEnemies[i].iCounter % 4 == 0)
					{
						Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xEnemy.xEffect.xTransform.v2Pos, xEnemy.xEffect.xRenderComponent));
					}

					// Each enemy is judged exactly once, on the frame its counter equals
					// iAttackCheckOn. Facing and shield state on any other frame make no
					// difference.
					if (this.lxFakeEnemies[i].iCounter == this.lxFakeEnemies[i].iAttackCheckOn)
					{
						// Opposite of the attack direction: byAttackDir 1 gives (1 + 2) % 4 = 3. A
						// block needs the current animation's direction to equal this value and
						// the animation to be in 16 to 23, which spans both the range the shield
						// press enters (16 to 19) and the range the release code leaves (20 to
						// 23).
						byte byAttackDir = (byte)((this.lxFakeEnemies[i].byAttackDir + 2) % 4);

						// Blocked in correct direction
						if (byAttackDir == ent.xRenderComponent.GetCurrentAnimation().byAnimationDirection &&
							Utility.IsWithinRange(ent.xRenderComponent.iActiveAnimation, 16, 23))
						{
							// Timed correct
							if (this.iCounter - this.iShieldUpAtCounter < 20)
							{
								// Perfect when the judge frame is fewer than 20 frames after the
								// press. Pressing at stage frame 70 for a judge at 85 gives 15,
								// which is perfect. Pressing at 60 gives 25, which falls to the
								// late-block branch. This branch and the stage 9 hit are the only
								// places that play the flash and the "PerfectGuard" cue.
								ent.xRenderComponent.SwitchAnimation(
									(ushort)(ent.xRenderComponent.GetCurrentAnimation().byAnimationDirection + 32),
									Animation.CancelOptions.RestartIfPlaying);

								// Looks up "ShieldFlash" by key, so that entry must exist in
								// dsxEffects or the indexer throws.
								ent.xRenderComponent.SetEffect(Program.game.dsxEffects["ShieldFlash"], 2);
								ent.xRenderComponent.iEffectTimer = 4;

								Program.game.xSoundSystem.PlayCue("ShieldHit", ent.xTransform.v2Pos);
								Program.game.xSoundSystem.PlayCue("PerfectGuard", ent.xTransform.v2Pos);

								// The bubble is chosen before iSuccessfulGuards grows, so the
								// first perfect block shows entry 0.
								SpawnBubble(lsPGStrings[iSuccessfulGuards % lsPGStrings.Count]);

								iSuccessfulGuards++;

								// Explosion direction is the unit vector from the player to the
								// enemy, scaled per axis by the enemy's bounds. An enemy straight
								// to the right with 30-by-26 bounds gives (30, 0).
								Vector2 v2Dir = Utility.Normalize(this.lxFakeEnemies[i].xEffect.xTransform.v2Pos - ent.xTransform.v2Pos) * new Vector2(this.lxFakeEnemies[i].xEffect.xRenderComponent.GetBounds().Width, this.lxFakeEnemies[i].xEffect.xRenderComponent.GetBounds().Height);
								FadeAwayInPixelExplosion xExplosion = (FadeAwayInPixelExplosion)Program.game._EntityMaster_AddWatcher(
									new Watchers.FadeAwayInPixelExplosion(
										this.lxFakeEnemies[i].xEffect.xRenderComponent,
										v2Dir,
										0,
										2f,
										0.95f,
										5,
										15),
									true);

								// Destroy it
								this.lxFakeEnemies[i].xEffect.bToBeDestroyed = true;
								// The perfectly blocked enemy is marked for destruction and
								// dropped. RemoveAt(i--) makes the loop's i++ land on the entry
								// that slid into this slot, and continue skips the end-of-life
								// check below, which would otherwise read the next entry or run
								// past the end.
								this.lxFakeEnemies.RemoveAt(i--);
								continue;
							}
							else
							{
								// A block facing the right way but too late shows the next
								// late-block line and plays the same animation (32 plus direction)
								// and "ShieldHit" cue as a perfect block, without the flash. The
								// enemy stays in the list until its end-of-life check.
								SpawnBubble(lsIGStrings[iRegularGuards % lsIGStrings.Count]);

								iRegularGuards++;

								ent.xRenderComponent.SwitchAnimation(
									(ushort)(ent.xRenderComponent.GetCurrentAnimation().byAnimationDirection + 32),
									Animation.CancelOptions.RestartIfPlaying);

								Program.game.xSoundSystem.PlayCue("ShieldHit", ent.xTransform.v2Pos);
							}
						}
						// Get hit
						else
						{
							// Facing the wrong way, or not being in animations 16 to 23, counts as
							// a hit: a line from lsHitStrings, a red 9999 number 20 above the
							// player, and animation 12 plus direction. The number is only
							// displayed; this branch changes nothing else on the player.
							SpawnBubble(lsHitStrings[iHits % lsHitStrings.Count]);

							iHits++;

							Program.game._EffectMaster_AddEffect(
								new DamageNumbers(
									ent.xTransform.v2Pos + new Vector2(0.0f, -20),
									9999,
									false,
									NoticeNumbers.NumberTileset.RedNumbers,
									false));

							ent.xRenderComponent.SwitchAnimation(
									(ushort)(ent.xRenderComponent.GetCurrentAnimation().byAnimationDirection + 12),
									Animation.CancelOptions.RestartIfPlaying);
						}
					}

					// End of life: when the enemy's one-time animation reaches its end, or its
					// counter reaches 200, a watcher fades it out over 10 and it leaves the list.
					// The same i-- step keeps the loop from skipping the entry that moves up.
					if (this.lxFakeEnemies[i].xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().bAtEnd ||
						this.lxFakeEnemies[i].iCounter >= 200)
					{
						FadeOutRenderComponent xOutroWatcher = (FadeOutRenderComponent)Program.game._EntityMaster_AddWatcher(
							new FadeOutRenderComponent(
								this.lxFakeEnemies[i].xEffect.xRenderComponent,
								10,
								this.lxFakeEnemies[i].xEffect,
								1f,
								0f),
							true);

						this.lxFakeEnemies.RemoveAt(i--);
					}
				}

				// SPAWNING BULLETS
				if (iCutsceneStage == 1)
				{
					// offset is 0, so stage 1 spawns at frames 30, 90, 150 and 160 and ends at
					// 300. A different value would shift all five frames together.
					int offset = 0;
					if (this.iCounter == 30 + offset)
					{
						// First attacker, at (275, 228) + (-70, -55) = (205, 173). It attacks in
						// direction 1 and is judged at stage frame 30 + 55 = 85, so the player
						// must face 3 and be in the shield animation by then.
						var xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(275f, 228) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Rabby"), new Vector2(14f, 22f), 3, 15, 30, 26,
                                    0, 0, 15, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 10f), new AnimInsEvent(AnimInsEvent.EventType.PlaySample, 12f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 11f), new AnimInsEvent(AnimInsEvent.EventType.PlaySample, 12f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 12f), new AnimInsEvent(AnimInsEvent.EventType.PlaySample, 12f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 7f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Rabby_Attack", 1f))
                                )));

						// Each attacker is kept past its last frame so the hitting loop, which
						// still holds it, can see bAtEnd and fade it out itself.
						xProjectile.bDestroyAtEnd = false;

						// Every attacker fades in through the same watcher settings, starting
						// invisible.
						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 55));
					}

					if (iCounter == 90 + offset)
					{
						// Judged at 90 + 56 = 146 and attacks in direction 3, so the player must
						// face 1. It is drawn flipped horizontally.
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(374, 223) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Bloomo"), new Vector2(66f, 54), 4, 14, 118, 88, 0, 0, 14, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 4f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Halloweed_Attack", 1f))
                                )));
						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 56));
					}

					if (iCounter == 150 + offset)
					{
						// Judged at 150 + 33 = 183 and attacks in direction 1. Its short judge
						// delay makes it land well before the Boar spawned ten frames later.
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(275f, 223) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Bee"), new Vector2(15f, 53f), 3, 27, 27, 57, 0, 0, 27, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Bee_AttackC", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 2f, 6f), new AnimInsEvent(AnimInsEvent.EventType.PlaySample, 2f, 6f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 2f, 11f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 12f, 19f), new AnimInsEvent(AnimInsEvent.EventType.PlaySample, 14f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 20f, 21f), new AnimInsEvent(AnimInsEvent.EventType.PlaySample, 14f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 22f), new AnimInsEvent(AnimInsEvent.EventType.PlaySample, 5f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 23f), new AnimInsEvent(AnimInsEvent.EventType.PlaySample, 3f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 24f), new AnimInsEvent(AnimInsEvent.EventType.PlaySample, 1f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 33));
					}

					if (iCounter == 160 + offset)
					{
						// The Boar spawns at (461, 227) + (-70, -55) = (391, 172), attacks in
						// direction 3 and is judged at 160 + 66 = 226, the last of the four.
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(461, 227) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Boar"), new Vector2(17f, 27f), 3, 7, 37, 36, 0, 0, 30, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 2f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "BoarRun", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 3f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "BoarRun", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 4f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "BoarRun", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f, 7f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -6f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 66));
					}

					// By frame 300 all four judge frames (85, 146, 183, 226) have passed. The
					// perfect total is saved, and three or more perfects out of four pick the
					// success dialogue. The stage stays 1, and as iCounter keeps growing no
					// schedule frame matches again until an instruction changes the stage.
					if (iCounter == 300 + offset)
					{
						// back to normal
						Program.game.xCutsceneMaster.bBreak = false;

						iPerfectsAfterRound1 = iSuccessfulGuards;

						if (this.iSuccessfulGuards >= 3)
						{
							Program.game._Dialogue_EnterWorldDialogue("Dream_Dad_Training02_Success", false);
						}
						else
						{
							Program.game._Dialogue_EnterWorldDialogue("Dream_Dad_Training02_Fail", false);
						}
					}
				}
				else if (iCutsceneStage == 2)
				{
					// Four attackers, judged at 86 (Scarecrow, face 3), 138 (BrawlBot, face 1),
					// 210 (Yeti, face 3) and 252 (Knight, face 1).
					if (this.iCounter == 30)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(290f, 228) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Scarecrow"), new Vector2(23f, 44), 3, 19, 61, 55, 0, 0, 19, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Scarecrow_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 11f, 13f), new AnimInsEvent(AnimInsEvent.EventType.PlaySample, 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 56));
					}

					if (iCounter == 90)
					{
						// The BrawlBot uses (355.5, 228) with no v2Offset, unlike the Scarecrow
						// and Yeti of this stage.
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(355.5f, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/BrawlBot"), new Vector2(23f, 28f), 4, 12, 45, 31, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "BrawlerBot_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 6f, 7f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -10f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 8f, 9f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -5f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 48));
					}

					if (iCounter == 150)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(288, 230) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Yeti"), new Vector2(24f, 40), 4, 16, 60, 44, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 2f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart1", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 7f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 2f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 9f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart2", 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 60));
					}

					if (iCounter == 200)
					{
						// The Knight spawns at (402, 228) with no offset and is judged 52 frames
						// later, at 252.
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(402, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Knight"), new Vector2(32f, 31f), 4, 13, 65, 42, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Knight_Hammer_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, 4f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 52));
					}

					// Only perfects made since the stage 1 snapshot count: with 3 then and 6 now,
					// 6 - 3 = 3 passes. iPerfectsAfterRound1 is written only at frame 300 of stage
					// 1, so this check depends on stage 1 having reached that frame.
					if (iCounter == 300)
					{
						// back to normal
						Program.game.xCutsceneMaster.bBreak = false;

						if (iSuccessfulGuards - iPerfectsAfterRound1 >= 3)
						{
							Program.game._Dialogue_EnterWorldDialogue("Dream_Dad_Training03_Success", false);
						}
						else
						{
							Program.game._Dialogue_EnterWorldDialogue("Dream_Dad_Training03_Fail", false);
						}
					}
				}
				else if (iCutsceneStage == 3)
				{
					// Same four attackers and judge frames as stage 2 (86, 138, 210, 252), but
					// this stage ends with a stage change instead of a dialogue.
					if (this.iCounter == 30)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(290f, 228) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Scarecrow"), new Vector2(23f, 44), 3, 19, 61, 55, 0, 0, 19, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Scarecrow_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 11f, 13f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 56));
					}

					if (iCounter == 90)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(355.5f, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/BrawlBot"), new Vector2(23f, 28f), 4, 12, 45, 31, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "BrawlerBot_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 6f, 7f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -10f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 8f, 9f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -5f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 48));
					}

					if (iCounter == 150)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(288, 230) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Yeti"), new Vector2(24f, 40), 4, 16, 60, 44, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 2f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart1", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 7f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 2f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 9f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart2", 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 60));
					}

					if (iCounter == 200)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(402, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Knight"), new Vector2(32f, 31f), 4, 13, 65, 42, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Knight_Hammer_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, 4f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 52));
					}

					// At frame 300 the stage moves to 4, or to 6 once the perfect total has
					// reached 12. Stages 1 to 3 spawn four attackers each, 12 in all, and each
					// attacker can add at most one perfect, so when each stage has run once, 12
					// means none was missed. 12 - 0 is simply 12.
					if (iCounter == 300)
					{
						this.iCutsceneStage = 4;
						this.iCounter = 0;

						if (iSuccessfulGuards >= 12 - 0)
						{
							this.iCutsceneStage = 6;
						}
					}
				}
				else if (iCutsceneStage == 4)
				{
					// The same four attackers, closer together: spawns at 30, 70, 110 and 150 give
					// judge frames 86, 118, 170 and 202.
					if (this.iCounter == 30)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(290f, 228) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Scarecrow"), new Vector2(23f, 44), 3, 19, 61, 55, 0, 0, 19, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Scarecrow_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 11f, 13f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 56));
					}

					if (iCounter == 70)
					{
						// The BrawlBot now comes 40 frames after the Scarecrow instead of 60, so
						// it is judged at 118, 32 frames after the first.
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(355.5f, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/BrawlBot"), new Vector2(23f, 28f), 4, 12, 45, 31, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "BrawlerBot_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 6f, 7f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -10f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 8f, 9f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -5f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 48));
					}

					if (iCounter == 110)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(288, 230) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Yeti"), new Vector2(24f, 40), 4, 16, 60, 44, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 2f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart1", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 7f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 2f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 9f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart2", 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 60));
					}

					if (iCounter == 150)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(402, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Knight"), new Vector2(32f, 31f), 4, 13, 65, 42, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Knight_Hammer_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, 4f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 52));
					}

					// Switching at 200 resets iCounter while the Knight spawned at 150 has aged
					// only 50 frames. It is therefore judged two frames into stage 5, because
					// enemy counters are not reset by stage changes.
					if (iCounter == 200)
					{
						this.iCutsceneStage = 5;
						this.iCounter = 0;
					}
				}
				else if (iCutsceneStage == 5)
				{
					// Two runs of the four attackers, 20 frames apart, with judge frames 86, 98,
					// 130, 142, 166, 178, 210 and 222. Two fixed bubbles follow at 300 and 400,
					// and frame 400 moves on to stage 6.
					if (this.iCounter == 30 + 0)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(290f, 228) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Scarecrow"), new Vector2(23f, 44), 3, 19, 61, 55, 0, 0, 19, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Scarecrow_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 11f, 13f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 56));
					}

					if (iCounter == 50)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(355.5f, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/BrawlBot"), new Vector2(23f, 28f), 4, 12, 45, 31, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "BrawlerBot_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 6f, 7f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -10f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 8f, 9f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -5f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 48));
					}

					if (iCounter == 70)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(288, 230) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Yeti"), new Vector2(24f, 40), 4, 16, 60, 44, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 2f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart1", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 7f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 2f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 9f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart2", 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 60));
					}

					if (iCounter == 90)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(402, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Knight"), new Vector2(32f, 31f), 4, 13, 65, 42, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Knight_Hammer_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, 4f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 52));
					}

					// The second run starts at 110, twenty frames after the first Knight, and
					// repeats the same 20-frame spacing.
					if (iCounter == 110)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(290f, 228) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Scarecrow"), new Vector2(23f, 44), 3, 19, 61, 55, 0, 0, 19, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Scarecrow_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 11f, 13f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 56));
					}

					if (iCounter == 130)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(355.5f, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/BrawlBot"), new Vector2(23f, 28f), 4, 12, 45, 31, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "BrawlerBot_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 6f, 7f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -10f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 8f, 9f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -5f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 48));
					}

					if (iCounter == 150)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(288, 230) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Yeti"), new Vector2(24f, 40), 4, 16, 60, 44, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 2f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart1", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 7f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 2f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 9f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart2", 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 60));
					}

					if (iCounter == 170)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(402, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Knight"), new Vector2(32f, 31f), 4, 13, 65, 42, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Knight_Hammer_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, 4f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 52));
					}

					// Frame 300 is 78 frames after the last judge frame (222), so this bubble
					// appears once the attackers are gone; the next one follows 100 frames later.
					if (iCounter == 300)
					{
						SpawnBubble("Spookington_DadPerfectGuard_MustBeStrong01");
                    }

					if (iCounter == 400)
					{
						SpawnBubble("Spookington_DadPerfectGuard_MustBeStrong02");

						// Stage++ from 5 gives 6, the stage the success path of stage 3 jumps to
						// directly, so both paths reach stage 6.
						this.iCutsceneStage++;
						this.iCounter = 0;
					}
				}
				// Round 2
				else if (iCutsceneStage == 6)
				{
					// Eleven attackers. Spawns at 30, 50, 70, 90, 130, 150, 170, 185, 200, 215 and
					// 230 give judge frames 86, 98, 130, 142, 186, 198, 230, 241, 248, 275 and
					// 282.
					if (this.iCounter == 30)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(290f, 228) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Scarecrow"), new Vector2(23f, 44), 3, 19, 61, 55, 0, 0, 19, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Scarecrow_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 11f, 13f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 56));
					}

					if (iCounter == 50)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(355.5f, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/BrawlBot"), new Vector2(23f, 28f), 4, 12, 45, 31, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "BrawlerBot_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 6f, 7f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -10f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 8f, 9f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -5f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 48));
					}

					if (iCounter == 70)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(288, 230) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Yeti"), new Vector2(24f, 40), 4, 16, 60, 44, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 2f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart1", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 7f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 2f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 9f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart2", 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 60));
					}

					if (iCounter == 90)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(402, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Knight"), new Vector2(32f, 31f), 4, 13, 65, 42, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Knight_Hammer_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, 4f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 52));
					}

					// After the Knight at 90 there is a 40-frame pause before the second run
					// begins at 130.
					if (iCounter == 130)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(290f, 228) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Scarecrow"), new Vector2(23f, 44), 3, 19, 61, 55, 0, 0, 19, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Scarecrow_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 11f, 13f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 56));
					}

					if (iCounter == 150)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(355.5f, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/BrawlBot"), new Vector2(23f, 28f), 4, 12, 45, 31, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "BrawlerBot_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 6f, 7f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -10f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 8f, 9f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -5f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 48));
					}

					if (iCounter == 170)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(288, 230) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Yeti"), new Vector2(24f, 40), 4, 16, 60, 44, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 2f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart1", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 7f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 2f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 9f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart2", 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 60));
					}

					if (iCounter == 185)
					{
						// From 170 on, the gaps shrink to 15 frames. None of the attackers spawned
						// at 185, 200, 215 and 230 is judged before 241, so they are all alive
						// together around frame 230.
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(290f, 228) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Scarecrow"), new Vector2(23f, 44), 3, 19, 61, 55, 0, 0, 19, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Scarecrow_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 11f, 13f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 56));
					}

					if (iCounter == 200)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(355.5f, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/BrawlBot"), new Vector2(23f, 28f), 4, 12, 45, 31, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "BrawlerBot_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 6f, 7f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -10f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 8f, 9f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, -5f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 48));
					}

					if (iCounter == 215)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(288, 230) + v2Offset,
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Yeti"), new Vector2(24f, 40), 4, 16, 60, 44, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 2f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart1", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 7f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 2f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 9f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Yeti_AttackPart2", 1f))
                                )));

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 1, 60));
					}

					if (iCounter == 230)
					{
						SortedAnimated xProjectile = Program.game._EffectMaster_AddEffect(
                            SortedAnimated.CreateChameleon(
                                new Vector2(402, 228),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Enemies/Knight"), new Vector2(32f, 31f), 4, 13, 65, 42, 0, 0, 20, Animation.LoopSettings.OneTime, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.DelayAnimation, 20f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 1f), new AnimInsEvent(AnimInsEvent.EventType.PlayCue, "Knight_Hammer_Attack", 1f)),
                                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 5f), new AnimInsEvent(AnimInsEvent.EventType.ClearFromMakeshiftCurrentameFifty, 4f))
                                )));

						xProjectile.enSpriteEffect = SpriteEffects.FlipHorizontally;

						xProjectile.bDestroyAtEnd = false;

						Program.game._EntityMaster_AddWatcher(
							new FadeInRenderComponent(
								xProjectile.xRenderComponent,
								20,
								1f,
								0f),
							true);

						this.lxFakeEnemies.Add(new AttackingEnemy(xProjectile, 3, 52));
					}


					// Frame 360 is 78 frames after the last judge frame (282). The stage stays 6,
					// and no later frame here matches, so nothing more is scheduled until an
					// instruction changes the stage.
					if (iCounter == 360)
					{
						// back to normal
						Program.game.xCutsceneMaster.bBreak = false;

						Program.game._Dialogue_EnterWorldDialogue("Dream_Dad_Training04", false);
					}
				}
				else if (iCutsceneStage == 7)
				{
					// Charge timeline: father animation 40 at frame 4, charge cue at 140,
					// animation 45 at 160 and 46 at 220. These switches use the named-entity
					// lookup, while the cue and particles use xFather. The final shield press is
					// handled in the input block, not here.
					if (iCounter == 04)
					{
						(CAS.GetNamedEntity(NPCCodex.NPCTypes.Father) as NPC).xRenderComponent.SwitchAnimation(40);
					}

					if (iCounter == 140)
					{
						// The cue is attached to the father's transform and kept in cueChargeSound
						// so the final shield press can stop it.
						this.cueChargeSound = Program.game.xSoundSystem.PlayCue("DadProjectileChargeLoop", xFather.xTransform);
					}

					if (iCounter == 160)
					{
						(CAS.GetNamedEntity(NPCCodex.NPCTypes.Father) as NPC).xRenderComponent.SwitchAnimation(45);
					}

					if (iCounter == 220)
					{
						(CAS.GetNamedEntity(NPCCodex.NPCTypes.Father) as NPC).xRenderComponent.SwitchAnimation(46);
					}

					// From frame 88 to 179 a particle appears every 12 frames, every 9 from frame
					// 130 and every 6 from frame 156. That gives 96, 108 and 120, then 135, 144
					// and 153, then 156, 162, 168 and 174.
					if (iCounter >= 88 && iCounter < 180)
					{
						Vector2 pos = this.xFather.xTransform.v2Pos + new Vector2(0, -11);

						int jump = 12;
						if (this.iCounter >= 156)
						{
							jump = 6;
						}
						else if (this.iCounter >= 130)
						{
							jump = 9;
						}

						if (iCounter % jump == 0)
						{
							// A random unit direction whose Y is above 0.4 is mirrored to negative
							// Y, so no particle starts far out on the positive-Y side. Each one
							// starts 36 from a point 11 above the father and moves along -v2Dir,
							// back toward that point.
							Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

							if (v2Dir.Y > 0.4f)
							{
								v2Dir.Y = v2Dir.Y * -1;
							}

							Vector2 v2Pos = pos + v2Dir * 36;

							_Effect_MovingAnimated xMove = Program.game._EffectMaster_AddEffect(
                                    new _Effect_MovingAnimated(
                                        v2Pos,
                                        SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium,
                                        -v2Dir,
                                        40));

							xMove.xRenderComponent.fVirtualHeight = -10;
						}
					}
				}
				else if (iCutsceneStage == 8)
				{

				}
				else if (iCutsceneStage == 9)
				{
					// Stage 9 is entered only from FireProjectile. The cube moves 4 in positive Y
					// each frame and leaves a ghost image every third frame, so it has moved 24
					// when frame 6 triggers the hit.
					if (iCounter % 3 == 0)
					{
						Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(
							this.xProjectileLMAO.xTransform.v2Pos,
							this.xProjectileLMAO.xRenderComponent));
					}

					this.xProjectileLMAO.xTransform.v2Pos.Y += 4;

					// The player gets the same animation, flash and cues as a perfect block,
					// regardless of facing or shield state, plus the father's hit cue.
					if (iCounter == 6)
					{
						// Projectile hit
						ent.xRenderComponent.SwitchAnimation(
							(ushort)(ent.xRenderComponent.GetCurrentAnimation().byAnimationDirection + 32),
							Animation.CancelOptions.RestartIfPlaying);

						ent.xRenderComponent.SetEffect(Program.game.dsxEffects["ShieldFlash"], 2);
						ent.xRenderComponent.iEffectTimer = 4;

						Program.game.xSoundSystem.PlayCue("ShieldHit", ent.xTransform.v2Pos);
						Program.game.xSoundSystem.PlayCue("PerfectGuard", ent.xTransform.v2Pos);
						Program.game.xSoundSystem.PlayCue("DadHitByProjectileP1", xFather.xTransform.v2Pos);

						// After the hit the cube moves 4 in negative X and the camera shakes at
						// 26.
						this.xProjectileLMAO.xTransform.v2Pos.X -= 4;

						CAS.Camera.SetShake(26);

						// These four directions mirror the ones in FireProjectile, pointing to
						// negative Y from 15 above the player, with the same random speed of 4 to
						// 6.
						List<Vector2> lv2Particles = new List<Vector2>
						{
							new Vector2(-0.2f, -1f),
							new Vector2(-0.5f, -1f),
							new Vector2(0.2f, -1f),
							new Vector2(0.5f, -1f),
						};

						for (int i = 0; i < lv2Particles.Count; i++)
						{
							Vector2 v2Dir = Utility.Normalize(lv2Particles[i]);

							Program.game._EffectMaster_AddEffect(
								new _Effect_MovingAnimated(
									ent.xTransform.v2Pos + new Vector2(0, -15) + v2Dir * 5,
									SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium,
									v2Dir * ((4.0f + ((float)CAS.RandomInVisual.NextDouble() * 2.0f))),
									40,
									10,
	                                0.9f));
						}

						// Stage 10 takes over with the counter at 0, so its frame checks count
						// from this hit.
						this.iCutsceneStage = 10;
						this.iCounter = 0;
					}
				}
				else if (iCutsceneStage == 10)
				{
					// The cube now moves 6 in negative Y per frame, 48 over the 8 frames of this
					// stage, still leaving a ghost image every third frame.
					if (iCounter % 3 == 0)
					{
						Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(
							this.xProjectileLMAO.xTransform.v2Pos,
							this.xProjectileLMAO.xRenderComponent));
					}

					this.xProjectileLMAO.xTransform.v2Pos.Y -= 6;

					// For counters 1 to 3 the father rises by 1 - n/8: 0.875, 0.75 and 0.625, 2.25
					// in all. Counter 0 never reaches this code, because iCounter is incremented
					// first.
					if (this.iCounter < 4)
					{
						float fDif = 1f - (float)this.iCounter / 8;
						this.xFather.xTransform.v2Pos.Y -= fDif * 1;
					}

					// At frame 8 the player is switched to 24 plus direction, the cube is hidden
					// and the camera shakes at 40.
					if (iCounter == 8)
					{
						// Projectile hit
						ent.xRenderComponent.SwitchAnimation(
							(ushort)(ent.xRenderComponent.GetCurrentAnimation().byAnimationDirection + 24),
							Animation.CancelOptions.IgnoreIfPlaying);
						this.bShieldUp = false;

						this.xProjectileLMAO.xRenderComponent.fAlpha = 0f;

						CAS.Camera.SetShake(40);

						// Twenty sparkles burst from the cube, alternating the cyan and white
						// effects by even and odd index. Each gets a speed of 2 to 6, a fourth
						// argument of 40 to 59 and a last argument of 0.9 to 0.95, and its virtual
						// height is raised by 200.
						for (int i = 0; i < 20; i++)
						{
							Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

							SortedAnimated.SortedAnimatedEffects enEffect = (i % 2 == 0) ? SortedAnimated.SortedAnimatedEffects.DADUSTBROOM1_CYANSPARKLE : SortedAnimated.SortedAnimatedEffects.DADUSTBROOM1_WHITESPARKLE;

							_Effect_MovingAnimated xMove = Program.game._EffectMaster_AddEffect(
                                new _Effect_MovingAnimated(
                                    xProjectileLMAO.xTransform.v2Pos,
                                    enEffect,
                                    v2Dir * ((2.0f + ((float)CAS.RandomInVisual.NextDouble() * 4.0f))),
                                    40 + CAS.RandomInVisual.Next(20),
                                    10,
                                    0.9f + 0.05f * (float)CAS.RandomInVisual.NextDouble()));

							xMove.xRenderComponent.fVirtualHeight += 200;
						}

						// Stage 11 starts with the counter at 0, and the father switches to
						// animation 56.
						this.iCutsceneStage = 11;
						this.iCounter = 0;

						(CAS.GetNamedEntity(NPCCodex.NPCTypes.Father) as NPC).xRenderComponent.SwitchAnimation(56);
					}
				}
				else if (iCutsceneStage == 11)
				{
					// Shake strength is iCounter / 5, capped at 30. Frame 5 gives 1, frame 75
					// gives 15, and frames 150 and 151 give 30. From frame 152 this code sets no
					// more shake.
					int iCFif = this.iCounter / 5;
					if (this.iCounter < 152 && iCFif > 0)
					{
						CAS.Camera.SetShake(Math.Min(iCFif, 30));
					}

					// For frames 1 to 7 the father rises by 2 * (1 - n/8), from 1.75 down to 0.25,
					// 7 in all.
					if (this.iCounter < 8)
					{
						float fDif = 1f - (float)this.iCounter / 8;
						this.xFather.xTransform.v2Pos.Y -= fDif * 2;
					}
				}
            }
        }

		/// <summary>
		/// Handles the sequence's numbered steps. IDs 0, 2, 3 and 5 start stages 1, 2, 3 and 7 with
		/// iCounter at 0; 1 moves the other players and pets away; 4 reveals the hole; and 6 sets
		/// stage 100. afParams is not read, and any other ID does nothing.
		/// </summary>
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			// # Cutscene 01
			if (byInstructionID == 0)
			{
				this.iCutsceneStage = 1;
				this.iCounter = 0;

				// This flag is added when stage 1 starts and removed again by OnAdd.
				Program.game.xGameSessionData.hsActiveStringFlags.Add("popafin");
			}
			// Bring in avatars
			else if (byInstructionID == 1)
			{
				// Each player other than the local one gets a VFX_PlayerGhostImage_Grow effect
				// with -0.05 and is moved to (16*18+11, 15000) = (299, 15000).
				foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
				{
					if (xPlayer != CAS.LocalPlayer)
					{
						Program.game._EffectMaster_AddEffect(
							new VFX_PlayerGhostImage_Grow(
								xPlayer,
								-0.05f));

						// Move players
						xPlayer.xEntity.xTransform.v2Pos = new Vector2(16 * 18 + 11, 15000f);
					}
				}
				
				// Pets go to (300, 15000), except those owned by the local player's entity.
				Program.game.MoveAllPetsExceptForOwnedBy(new Vector2(16 * 18 + 12, 15000f), new PlayerEntity[] { CAS.LocalPlayer.xEntity });
			}
			// # Cutscene 02 (Triple)
			else if (byInstructionID == 2)
			{
				this.iCutsceneStage = 2;
				this.iCounter = 0;
			}
			// # Cutscene 03 (Triple)
			else if (byInstructionID == 3)
			{
				this.iCutsceneStage = 3;
				this.iCounter = 0;
			}
			else if (byInstructionID == 4)
			{
				// Disables the current level's first zoning field; the index throws if the level
				// has none.
				Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[0].bActive = false;

				// The hole is shown at full alpha in one step here; only HeadOnGround fades it.
				iHoleAppear = 1;
				this.xHole.xRenderComponent.fAlpha = 1f;

				// iMoveDown shifts every poof 13 in Y, so the first lands at (242, 167). Twelve
				// PoofEffectD effects are placed around the hole.
				int iMoveDown = 13;

				Program.game._EffectMaster_AddEffect(new SortedAnimated(
					new Vector2(242, 154 + iMoveDown),
					SortedAnimated.SortedAnimatedEffects.PoofEffectD,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));

				Program.game._EffectMaster_AddEffect(new SortedAnimated(
					new Vector2(255, 162 + iMoveDown),
					SortedAnimated.SortedAnimatedEffects.PoofEffectD,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));

				Program.game._EffectMaster_AddEffect(new SortedAnimated(
					new Vector2(242, 175 + iMoveDown),
					SortedAnimated.SortedAnimatedEffects.PoofEffectD,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));

				Program.game._EffectMaster_AddEffect(new SortedAnimated(
					new Vector2(226, 167 + iMoveDown),
					SortedAnimated.SortedAnimatedEffects.PoofEffectD,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));

				Program.game._EffectMaster_AddEffect(new SortedAnimated(
					new Vector2(218, 163 + iMoveDown),
					SortedAnimated.SortedAnimatedEffects.PoofEffectD,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));

				Program.game._EffectMaster_AddEffect(new SortedAnimated(
					new Vector2(218, 179 + iMoveDown),
					SortedAnimated.SortedAnimatedEffects.PoofEffectD,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));

				Program.game._EffectMaster_AddEffect(new SortedAnimated(
					new Vector2(238, 185 + iMoveDown),
					SortedAnimated.SortedAnimatedEffects.PoofEffectD,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));

				Program.game._EffectMaster_AddEffect(new SortedAnimated(
					new Vector2(261, 184 + iMoveDown),
					SortedAnimated.SortedAnimatedEffects.PoofEffectD,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));

				Program.game._EffectMaster_AddEffect(new SortedAnimated(
					new Vector2(268, 165 + iMoveDown),
					SortedAnimated.SortedAnimatedEffects.PoofEffectD,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));

				Program.game._EffectMaster_AddEffect(new SortedAnimated(
					new Vector2(266, 147 + iMoveDown),
					SortedAnimated.SortedAnimatedEffects.PoofEffectD,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));

				Program.game._EffectMaster_AddEffect(new SortedAnimated(
					new Vector2(219, 145 + iMoveDown),
					SortedAnimated.SortedAnimatedEffects.PoofEffectD,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));

				Program.game._EffectMaster_AddEffect(new SortedAnimated(
					new Vector2(240, 145 + iMoveDown),
					SortedAnimated.SortedAnimatedEffects.PoofEffectD,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 5)
			{
				// Stage 7 starts the charge timeline. The input block needs xFather from this
				// point on, for the final shield press.
				this.iCutsceneStage = 7;
				this.iCounter = 0;
			}
			else if (byInstructionID == 6)
			{
				// Stage 100 has no branch in Update. iCounter keeps counting, and the hitting loop
				// keeps judging and removing any remaining enemies.
				this.iCutsceneStage = 100;
			}
		}
    }
}
