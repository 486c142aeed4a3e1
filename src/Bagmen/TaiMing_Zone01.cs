/*
 * Runs the scripted events of one zone: OnInstruction takes numbered instructions, and Update
 * moves forward the per-frame timers they start. Most sequences work the same way: an instruction
 * sets a counter to 1 or sets a state, Update adds one each frame and acts at fixed counts, then
 * sets it back to 0 to stop. Shared fields link the two methods. Instruction 1 starts the
 * statue-to-boss spawn that Update finishes, and instructions 21, 24–26 and 50 then act on the
 * spawned boss. SetupStatue must run before instructions 1 and 24, which use its statue, and OnAdd
 * must run before Update and BarrackGuardSays, which use its chat bubble.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
	public class TaiMing_Zone01 : Bagman
	{
		/// <summary>
		/// Blocking box that instruction 0 registers and instruction 27 unregisters. It sits along
		/// the same row as the fence parts.
		/// </summary>
		private Collider colTempleGuardianBot = new BoxCollider(309, 1770, 121, 68);
		/// <summary>
		/// Covers the statue placed by SetupStatue, so players can't walk through it until
		/// instruction 24 unregisters it.
		/// </summary>
		public Collider colTempleGuardian_PreSpawnStatue = new BoxCollider(350, 1644, 39, 21);
		/// <summary>
		/// Filled by instruction 0 with 8 fence effects. Instruction 27 switches them to animation
		/// 2, and instruction 24 uses an empty list to tell whether instruction 0 still has to run.
		/// </summary>
		private List<SortedAnimated> lxTempleGuardian_FenceParts = new List<SortedAnimated>();
		private int iState;
		private int iCounter;
		/// <summary>
		/// Zero means idle. Instruction 1 sets it to 1, and Update counts it up only while the
		/// statue plays animation 5. The boss spawns at count 30.
		/// </summary>
		private int iTempleGuardianSpawnCounter;
		public Boss xTempleGuardian;
		public SortedAnimated xTempleGuardianStatue;
		public TimeRift xBarrackBasementRift;
		private ChatbubbleRendercomponent xChatBubbleBarrackGuard;
		/// <summary>
		/// Door timer: instruction 19 sets it to 1, and at 25 Update turns off the door collider
		/// and sets it back to 0.
		/// </summary>
		public int iLockedDoorOpenCounter;
		public SortedAnimated xZone01LockedDoor;
		public Collider colZone01LockerDoor;
		public SortedAnimated xGigaSlimeExplosion;
		public NPC xCartWorker;
		public NPC xGroundWorker;
		public SortedAnimated xWorkerPile;
		/// <summary>
		/// Counts frames for the worker loop. Only its value modulo 100 is used.
		/// </summary>
		private int iMerchantIsleWorkerCounter;
		/// <summary>
		/// Shared by instructions 7, 9 and 27. Whichever runs first spawns a rift, and the others
		/// then spawn none.
		/// </summary>
		public bool bSizouTimeRiftSpawned;
		public NPC xGrampaOnRoof;
		/// <summary>
		/// Wakes up the movement code in Update while above 0.
		/// </summary>
		public int iGrampaCounter;
		/// <summary>
		/// 0 means falling. 1 and above is the index of the next waypoint in the walk list.
		/// </summary>
		public int iGrampaState;
		public SortedAnimated xZhamlaFlashbackCrown;
		/// <summary>
		/// Above 0 while the thrown sword is in flight. It is set to 1 by instruction 5.
		/// </summary>
		public int iFaitaSwordCounter;
		public SortedAnimated xFaitaSword;
		public StaticRenderComponent xFaitaSwordShadow;
		public int iGuardInBarracksCounter;
		/// <summary>
		/// Above 0: the rift shrinks and fades. Negative: the rift only flickers. 0: idle.
		/// </summary>
		public int iCloseRiftCounter;
		/// <summary>
		/// Above 0 while the screen-distortion pulses run. Instructions 22 and 23 start it, and 26
		/// and 31 stop it.
		/// </summary>
		public int iGuardianDeathDistortionCounter;
		public int iGuardianDeathParticleInsugCounter;
		/// <summary>
		/// Current distortion strength. It decays each frame and is raised again at each pulse.
		/// Instruction 22 sets it back to 0.05.
		/// </summary>
		public float fGuardianDeathDistortionGrade = 0.05f;
		public StaticEnvironment xExitOverlay;
		public TimeRift xExitRift;

		/// <summary>
		/// Shows a text snippet in the guard's bubble. The popup time grows with the text length
		/// unless a timer override other than -1 is given.
		/// </summary>
		public void BarrackGuardSays(string sStringID, int iTimerOverride = -1)
		{
			string libraryText = CAS.GetLibraryText("DialogueSnippets", sStringID);
			bool bTranslated = CAS.TranslationExists("DialogueSnippets", sStringID);
			if (iTimerOverride != -1)
			{
				xChatBubbleBarrackGuard.xBubble.iPopupTimer = iTimerOverride;
			}
			else
			{
				// Frames per character are 8 when a translation exists and the "InMenuDescription"
				// font category is loaded, and 2 otherwise. A 20-character text gives 60+40=100
				// frames untranslated, or 60+160=220 frames translated.
				xChatBubbleBarrackGuard.xBubble.iPopupTimer = 60 + libraryText.Length * ((bTranslated && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription")) ? 8 : 2);
			}
			xChatBubbleBarrackGuard.xBubble.sMessage = libraryText;
			xChatBubbleBarrackGuard.RefreshBubble();
			xChatBubbleBarrackGuard.bTranslated = bTranslated;
		}

		/// <summary>
		/// Builds the zone's fixed visual parts once the Bagman is added: the exit overlay, but
		/// only while its flag is unset, and the guard chat bubble.
		/// </summary>
		public override void OnAdd()
		{
			if (!CAS.Flags.Contains(FlagCodex.FlagID._MainStory_TaiMing_TimeTempleExitOpened))
			{
				xExitOverlay = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/endoverlay", new Vector2(75f, 0f), new Vector2(0f, 0f), 1000f);
				// The overlay is taken off its normal layer and put on the above-all layer at
				// alpha 0. It stays invisible until some other code raises its alpha. The
				// named-entity entry lets that code look it up by that key.
				xExitOverlay.xRenderComponent.Unregister();
				Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.MtBloom_CavelingPokerBrown] = xExitOverlay;
				Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xExitOverlay.xRenderComponent);
				xExitOverlay.xRenderComponent.fAlpha = 0f;
			}
			// The offset puts the bubble at (6337, 10127), in the same +10000 Y band as the other
			// world positions in this zone.
			xChatBubbleBarrackGuard = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, new TransformComponent(new Vector2(337f, 127f) + new Vector2(6000f, 10000f)), "Let's go!");
			Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xChatBubbleBarrackGuard);
			xChatBubbleBarrackGuard.xBubble.iPopupTimer = 250;
			xChatBubbleBarrackGuard.xBubble.iDisplayTimer = 0;
			xChatBubbleBarrackGuard.iMaxWidth = 120;
		}

		/// <summary>
		/// Runs once per frame. Each block below is guarded by its own counter or reference, so
		/// several sequences can run at once.
		/// </summary>
		public override void Update()
		{
			xChatBubbleBarrackGuard.Update();
			// A non-null pile marks the worker scene as set up, and the code then expects
			// xCartWorker and xGroundWorker to be non-null too.
			if (xWorkerPile != null)
			{
				iMerchantIsleWorkerCounter++;
				// Every 100 frames the cart worker restarts animation 111. The two checks below
				// then chain the other animations off its frames.
				if (iMerchantIsleWorkerCounter % 100 == 0)
				{
					xCartWorker.xRenderComponent.SwitchAnimation(111, Animation.CancelOptions.RestartIfPlaying);
				}
				// When the cart worker reaches frame 14, the ground worker moves from animation
				// 110 to 111. At the ground worker's frame 17, the pile moves from 0 to 1.
				if (xGroundWorker.xRenderComponent.iActiveAnimation == 110 && xCartWorker.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 14)
				{
					xGroundWorker.xRenderComponent.SwitchAnimation(111);
				}
				if (xWorkerPile.xRenderComponent.AsAnimated().iActiveAnimation == 0 && xGroundWorker.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 17)
				{
					xWorkerPile.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
				}
			}
			// After instruction 52 sets -1, the counter never changes here. The rift width jitters
			// randomly between 1 and 1.4 every frame.
			if (iCloseRiftCounter < 0)
			{
				float fWidth = 1f + 0.4f * (float)CAS.RandomInVisual.NextDouble();
				xExitRift.xRenderComponent.v2Scale.X = fWidth;
			}
			// Started by instruction 51. The counter is incremented before use, so the first pass
			// here sees 2.
			if (iCloseRiftCounter > 0)
			{
				iCloseRiftCounter++;
				if (iCloseRiftCounter <= 140)
				{
					// Ground and light effects fade as 1 − counter/20 and are fully gone by count
					// 20. At count 10 the alpha is 0.5.
					float fAlpha = iCloseRiftCounter / 20f;
					fAlpha = 1f - fAlpha;
					if (fAlpha < 0f)
					{
						fAlpha = 0f;
					}
					xExitRift.xGroundEffect.xRenderComponent.fAlpha = fAlpha;
					xExitRift.xLightEffect.xRenderComponent.fAlpha = fAlpha;
					// The base width falls linearly to 0 at count 80, and up to 0.35 of random
					// jitter is added on top. At count 40 the width is 0.5 plus jitter, and after
					// 80 only the jitter is left.
					float fWidth = iCloseRiftCounter / 80f;
					fWidth = 1f - fWidth;
					if (fWidth < 0f)
					{
						fWidth = 0f;
					}
					fWidth += 0.35f * (float)CAS.RandomInVisual.NextDouble();
					xExitRift.xRenderComponent.v2Scale.X = fWidth;
					// At count 120 the rift collapses. It sends out particles, shakes the camera,
					// takes the rift sprite off rendering, sets the counter back to 0 and clears
					// the cutscene master's bBreak flag.
					if (iCloseRiftCounter == 120)
					{
						// A thin vertical strip over the rift. Its center, about (358, 178), is
						// the point the particles fly away from.
						Rectangle r = new Rectangle(354, 152, 8, 53);
						Vector2 to = Utility.PointToVector2(r.Center);
						for (int i = 0; i < 30; i++)
						{
							SortedAnimated.SortedAnimatedEffects sortedAnimatedEffects = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;
							// Next(3) gives 0, 1 or 2, so each of medium, big and the default
							// small is picked about one time in three.
							int iRoll = CAS.RandomInVisual.Next(3);
							if (iRoll == 0)
							{
								sortedAnimatedEffects = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium;
							}
							else if (iRoll == 1)
							{
								sortedAnimatedEffects = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig;
							}
							Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(r, CAS.RandomInVisual);
							Vector2 v2Direction = v2Pos - to;
							// Scaling Y by 0.2 flattens the spread, so the particles fly mostly
							// sideways out of the vertical slit. Their speed is between 0.4 and
							// 2.4.
							v2Direction *= new Vector2(1f, 0.2f);
							_Effect_MovingAnimated eEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, sortedAnimatedEffects, Utility.Normalize(v2Direction) * (0.4f + 2f * (float)CAS.RandomInVisual.NextDouble()), 80, 20, 0.95f));
						}
						Program.game.xCamera.SetShake(30);
						iCloseRiftCounter = 0;
						xExitRift.xRenderComponent.Unregister();
						Program.game.xCutsceneMaster.bBreak = false;
					}
				}
				else if (iCloseRiftCounter <= 150)
				{
					// iClosingFrame is the count after frame 40. Over its first 30 frames the width goes
					// from 1 to 0.7, then toward 0 over 120 frames, never below 0.07.
					int iClosingFrame = iCloseRiftCounter - 40;
					float fWidth = 1f;
					if (iClosingFrame <= 30)
					{
						fWidth = iClosingFrame / 30f;
						fWidth = 1f - fWidth * 0.3f;
					}
					else
					{
						int iShrinkFrames = 120;
						fWidth = (iClosingFrame - 30) / (float)iShrinkFrames;
						fWidth = 0.7f - fWidth * 0.7f;
						if (fWidth < 0.07f)
						{
							fWidth = 0.07f;
						}
					}
					xExitRift.xRenderComponent.v2Scale.X = fWidth;
					if (iClosingFrame > 70 && iClosingFrame < 90)
					{
						Program.game.xCamera.SetShake(Math.Max(30, 30));
					}
					if (iCloseRiftCounter == 150)
					{
						Rectangle r2 = new Rectangle(358, 152, 2, 53);
						for (int j = 0; j < 30; j++)
						{
							SortedAnimated.SortedAnimatedEffects sPriestessHomingProjectile = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;
							int iRoll = CAS.RandomInVisual.Next(3);
							if (iRoll == 0)
							{
								sPriestessHomingProjectile = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium;
							}
							else if (iRoll == 1)
							{
								sPriestessHomingProjectile = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig;
							}
							_Effect_MovingAnimated eEffect2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(r2, CAS.RandomInVisual), sPriestessHomingProjectile, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (1f + 2f * (float)CAS.RandomInVisual.NextDouble()), 50, 20, 0.92f));
						}
						xExitRift.xRenderComponent.Unregister();
						Program.game.xCutsceneMaster.bBreak = false;
					}
				}
			}
			// The count only goes up while the statue plays animation 5, so the spawn waits for
			// the statue's animation set by instruction 1 to reach that point.
			if (iTempleGuardianSpawnCounter > 0 && xTempleGuardianStatue.xRenderComponent.AsAnimated().iActiveAnimation == 5)
			{
				iTempleGuardianSpawnCounter++;
				// The null check keeps the explosion and shrapnel to the first counted frame.
				if (xGigaSlimeExplosion == null)
				{
					xGigaSlimeExplosion = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTempleGuardianStatue.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeDeathExplosion, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					xGigaSlimeExplosion.xRenderComponent.AsAnimated().SwitchAnimation(1);
					float fAngle = 0f;
					// 160 shrapnel pieces at even angles of 2π/160 radians, each moving 9 per
					// frame. A coin flip picks one of two shrapnel sprites.
					for (int k = 0; k < 160; k++)
					{
						fAngle = (float)Math.PI * 2f * (k / 160f);
						Vector2 v2Direction = Utility.RadiansToVector2(fAngle);
						Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTempleGuardianStatue.xTransform.v2Pos, (CAS.RandomInVisual.Next(2) != 0) ? SortedAnimated.SortedAnimatedEffects._EnemyEffects_ToxicSewersMidgrindmother_PapaSlimeShrapnel02 : SortedAnimated.SortedAnimatedEffects._EnemyEffects_ToxicSewersMidgrindmother_PapaSlimeShrapnel01, v2Direction * 9f, 80));
					}
				}
				// At count 30 the statue is replaced by the boss, placed 12 units below the
				// statue's position.
				if (iTempleGuardianSpawnCounter == 30)
				{
					// Resetting the ID pool to 100 right before adding the boss means the boss's
					// ID is drawn from 100, here and in instruction 24.
					Enemy.iIDPool = 100;
					Enemy enemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss, xTempleGuardianStatue.xTransform.v2Pos + new Vector2(0f, 12f));
					Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = enemy;
					xTempleGuardian = enemy as Boss;
					// The boss spawns inactive. Instruction 21 turns it on and starts the battle.
					enemy.xBehaviour.bActive = false;
					xTempleGuardianStatue.bToBeDestroyed = true;
					if (CAS.NumberOfPlayers > 1)
					{
						// HP scales by 0.2 + 0.8 × players: ×1.8 for 2, ×2.6 for 3, ×3.4 for 4. A
						// base of 1000 becomes 1800 with two players, and current HP is filled to
						// the new maximum.
						enemy.xBaseStats.iBaseMaxHP = (int)(enemy.xBaseStats.iBaseMaxHP * (0.2f + 0.8f * CAS.NumberOfPlayers));
						enemy.xBaseStats.iHP = enemy.xBaseStats.iBaseMaxHP;
					}
				}
			}
			// Started by instruction 2 (fall, state 0) or instructions 3 and 4 (walk, state 1 or
			// above).
			if (iGrampaCounter > 0)
			{
				iGrampaCounter++;
				if (iGrampaState == 0)
				{
					// Speed starts at −2.8 when the count is first 2, so the figure first rises.
					// It stops at count 15, then falls faster by 0.2 each frame.
					float fFallSpeed = -3f + iGrampaCounter * 0.2f;
					xGrampaOnRoof.xTransform.v2Pos.Y += fFallSpeed;
					// From Y 11600 the virtual height drops to 0. Landing is at 11630, where Y is
					// clamped, animation 104 plays, the counter stops and dust is spawned.
					if (xGrampaOnRoof.xTransform.v2Pos.Y >= 11600f)
					{
						xGrampaOnRoof.xRenderComponent.fVirtualHeight = 0f;
					}
					if (xGrampaOnRoof.xTransform.v2Pos.Y >= 11630f)
					{
						xGrampaOnRoof.xRenderComponent.SwitchAnimation(104);
						iGrampaCounter = 0;
						xGrampaOnRoof.xTransform.v2Pos.Y = 11630f;
						System.Random randomInVisual = Program.GetTheGame().randomInVisual;
						for (int l = 0; l < 12; l++)
						{
							// π·l plus a random share of π puts even-numbered puffs in [0, π) and
							// odd ones in [π, 2π) once wrapped, so the dust splits evenly between
							// two opposite half-circles.
							float fAngle = (float)Math.PI * l + (float)randomInVisual.NextDouble() * (float)Math.PI;
							Vector2 v2Direction = Utility.RadiansToVector2(fAngle);
							float fRandom = (float)randomInVisual.NextDouble();
							// Each puff lives 20–24 frames, since (int)(5 × r) is 0–4 for r under
							// 1, and moves at 0.5–2.25 per frame.
							_Effect_MovingAnimated xPuff = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xGrampaOnRoof.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01, v2Direction * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 1.75f), 20 + (int)(5f * fRandom), 10, 0.9f));
							(xPuff.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
							xPuff.fRotationMod = (float)randomInVisual.NextDouble() * 0.5f - 0.25f;
						}
						for (int m = 0; m < 8; m++)
						{
							float fAngle = (float)Math.PI * m + (float)randomInVisual.NextDouble() * (float)Math.PI;
							Vector2 v2Direction = Utility.RadiansToVector2(fAngle);
							float fRandom = (float)randomInVisual.NextDouble();
							_Effect_MovingAnimated xPuff = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xGrampaOnRoof.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall02, v2Direction * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 1.75f), 20 + (int)(5f * fRandom), 10, 0.9f));
							(xPuff.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
							xPuff.fRotationMod = (float)randomInVisual.NextDouble() * 0.5f - 0.25f;
						}
					}
				}
				else if (iGrampaState >= 1)
				{
					// Waypoints are given in base coordinates and shifted +10000 in Y below,
					// rebuilt every frame. Index 0, (370, 11630) after the shift, is the landing
					// point where the walk starts, so walking begins at state 1.
					List<Vector2> lv2Waypoints = new List<Vector2>
					{
						new Vector2(370f, 1630f),
						new Vector2(371f, 1702f),
						new Vector2(516f, 1699f),
						new Vector2(553f, 1659f),
						new Vector2(561f, 1440f),
						new Vector2(660f, 1380f),
						new Vector2(708f, 1333f)
					};
					// Must match the +10000 band used for the landing Y and in instruction 4.
					for (int n = 0; n < lv2Waypoints.Count; n++)
					{
						lv2Waypoints[n] = lv2Waypoints[n] + new Vector2(0f, 10000f);
					}
					Vector2 v2Direction = Vector2.Zero;
					// iGrampaState picks the current target. Heading is taken again each frame,
					// and walk animation 4 + direction index faces it.
					Vector2 v2Target = lv2Waypoints[iGrampaState];
					v2Direction = Utility.Normalize(v2Target - xGrampaOnRoof.xTransform.v2Pos);
					xGrampaOnRoof.xRenderComponent.SwitchAnimation((ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction)));
					float fSpeed = 0.75f;
					xGrampaOnRoof.xTransform.v2Pos += v2Direction * fSpeed;
					xGrampaOnRoof.xTransform.v2ServerPos = xGrampaOnRoof.xTransform.v2Pos;
					// A waypoint counts as reached once it is within one step (0.75). This keeps
					// the figure from overshooting and swinging back and forth around the target.
					if (Vector2.Distance(xGrampaOnRoof.xTransform.v2Pos, v2Target) <= fSpeed)
					{
						iGrampaState++;
						// After waypoint 6 the state becomes 7, which equals Count. The figure
						// then idles on animation 2, both values go back to 0 and it becomes
						// interactable again.
						if (iGrampaState >= lv2Waypoints.Count)
						{
							xGrampaOnRoof.xRenderComponent.SwitchAnimation(2);
							iGrampaState = 0;
							iGrampaCounter = 0;
							xGrampaOnRoof.bIsInteractable = true;
						}
					}
				}
			}
			// The sword moves 2 units per frame toward the left and slightly up, while its
			// vertical render offset follows an arc.
			if (iFaitaSwordCounter > 0)
			{
				iFaitaSwordCounter++;
				Vector2 v2Direction = Utility.Normalize(new Vector2(-54f, -10f));
				xFaitaSword.xTransform.v2Pos += v2Direction * 2f;
				// Starting from offset −11 set by instruction 5, the offset first rises, then
				// falls. It passes 0 at count 32, about 31 frames and roughly 62 units of travel
				// later.
				float fFallSpeed = -3f + iFaitaSwordCounter * 0.2f;
				xFaitaSword.xRenderComponent.v2OffsetRenderPos.Y += fFallSpeed;
				// On landing the offset is clamped to 0, the sword switches to its resting
				// animation 1 and the flight stops.
				if (xFaitaSword.xRenderComponent.v2OffsetRenderPos.Y > 0f)
				{
					xFaitaSword.xRenderComponent.v2OffsetRenderPos.Y = 0f;
					xFaitaSword.xRenderComponent.AsAnimated().SwitchAnimation(1);
					iFaitaSwordCounter = 0;
				}
			}
			// Started by instruction 16. If the local player stays in the area for 300 frames, the
			// caught cutscene runs.
			if (iGuardInBarracksCounter > 0)
			{
				iGuardInBarracksCounter++;
				// Going below Y 10000 leaves the +10000 band this zone's positions use, and the
				// timer is cancelled.
				if (CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y < 10000f)
				{
					iGuardInBarracksCounter = 0;
				}
				if (iGuardInBarracksCounter >= 300)
				{
					// Only a non-client loads the cutscene. It then sends instruction 14, which
					// makes the receiving side's OnInstruction load the same cutscene.
					if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
					{
						Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_CaughtByBarrackGuardPart1);
						SendNetworkInstruction(14);
					}
					iGuardInBarracksCounter = 0;
				}
			}
			// Needs instruction 22 to have built the distortion control first. Instructions 26 and
			// 31 set it to null again, which also stops this block.
			if (iGuardianDeathDistortionCounter > 0 && Program.game.xRenderMaster.xDistortions != null)
			{
				Program.game.xRenderMaster.xDistortions.fDistortGrade = fGuardianDeathDistortionGrade;
				// Exponential decay by 0.9 per frame. 0.05 drops below 0.001 after 38 frames and
				// then snaps to 0.
				if (fGuardianDeathDistortionGrade > 0f)
				{
					fGuardianDeathDistortionGrade *= 0.9f;
					if (fGuardianDeathDistortionGrade < 0.001f)
					{
						fGuardianDeathDistortionGrade = 0f;
					}
				}
				iGuardianDeathDistortionCounter++;
				// Pulses at eight fixed counts within each 600-frame cycle. Counts 1–599 make up
				// the first cycle, and the pattern repeats after that.
				switch (iGuardianDeathDistortionCounter % 600)
				{
				case 60:
				case 90:
				case 200:
				case 220:
				case 320:
				case 350:
				case 450:
				case 470:
				{
					float fMaxGrade = 0.02f;
					// Past count 200 the base strength fades linearly to 0 by count 400. At 320 it
					// is 0.02 × (1 − 0.6) = 0.008. Pulses after that add only the random 0–0.02.
					if (iGuardianDeathDistortionCounter > 200)
					{
						float fFade = (iGuardianDeathDistortionCounter - 200) / 200f;
						if (fFade > 1f)
						{
							fFade = 1f;
						}
						fMaxGrade *= 1f - fFade;
					}
					fGuardianDeathDistortionGrade = (float)CAS.RandomInVisual.NextDouble() * 0.02f + fMaxGrade;
					Program.game.xRenderMaster.xDistortions.fDistortionOffset = (float)CAS.RandomInVisual.NextDouble();
					// The subtle sound plays when the strength is under 0.035. In the first pulses
					// that happens only when the random part is under 0.015, and once the base has
					// faded it always happens.
					if (fGuardianDeathDistortionGrade < 0.035f)
					{
						Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip_Subtle");
					}
					else
					{
						Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip");
					}
					break;
				}
				}
			}
			// Started by instruction 32 and stopped by instruction 33.
			if (iGuardianDeathParticleInsugCounter > 0)
			{
				iGuardianDeathParticleInsugCounter++;
				// Particle scale grows to 0.7 at count 140 and stays there. At count 70 it is
				// 0.35.
				float fScale = iGuardianDeathParticleInsugCounter / 140f * 0.7f;
				if (fScale > 0.7f)
				{
					fScale = 0.7f;
				}
				if (iGuardianDeathParticleInsugCounter % 6 == 0)
				{
					// Count/50 particles per burst, so none until count 50. The first burst is at
					// count 54 with one particle, and each later burst has more.
					for (int iParticle = 0; iParticle < iGuardianDeathParticleInsugCounter / 50; iParticle++)
					{
						Vector2 v2Offset = Utility.RandomizeVector2Direction(Program.game.randomInVisual);
						// Each particle starts 30 units out from the center along a random
						// direction and moves back toward it at 0.6 per frame, shrinking by 0.975
						// each frame.
						_Effect_MovingAnimated om = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(373f, 1626f) - v2Offset * 30f, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_RiftSpawnParticles, v2Offset * 0.6f, 40, 6, 1f));
						om.fScaleMod = 0.975f;
						om.xRenderComponent.fScale = fScale;
					}
				}
			}
			if (iLockedDoorOpenCounter > 0)
			{
				iLockedDoorOpenCounter++;
				// The door collider turns off 24 frames after instruction 19 starts the door
				// animation, which gives the animation time before the way is clear.
				if (iLockedDoorOpenCounter == 25)
				{
					if (colZone01LockerDoor != null)
					{
						colZone01LockerDoor.bIsActive = false;
					}
					iLockedDoorOpenCounter = 0;
				}
			}
		}

		/// <summary>
		/// Dispatches numbered instructions. afParams[0] is read only by instructions 4 and 16, so
		/// those must get at least one parameter. Several IDs call other IDs in turn: 9 calls 7, 24
		/// calls 0, and 25 calls 23 and 27.
		/// </summary>
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				// Blocks the passage: registers the bottom collider and adds 8 fence posts 10
				// units apart, from X 333 to 403 at Y 1773. Each call adds 8 more posts.
				Program.game.xCollisionMaster.RegisterStaticCollider(colTempleGuardianBot);
				for (int i = 0; i < 8; i++)
				{
					lxTempleGuardian_FenceParts.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(333 + i * 10, 1773f), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small)));
				}
				return;
			}
			if (byInstructionID == 1)
			{
				iTempleGuardianSpawnCounter = 1;
				xTempleGuardianStatue.xRenderComponent.AsAnimated().SwitchAnimation(1);
				return;
			}
			if (byInstructionID == 2)
			{
				iGrampaCounter = 1;
				return;
			}
			if (byInstructionID == 3)
			{
				iGrampaCounter = 1;
				iGrampaState = 1;
				xGrampaOnRoof.bIsInteractable = false;
				return;
			}
			if (byInstructionID == 4)
			{
				// Parameter 0 cuts short the fall to the walk. Any other value clears the HUD
				// zone-title counter.
				if (afParams[0] == 0f)
				{
					if (iGrampaState <= 0)
					{
						// Nothing happens while the figure is still above Y 11405. Otherwise it is
						// placed at the landing point and begins walking from waypoint 1.
						if (xGrampaOnRoof.xTransform.v2Pos.Y < 11405f)
						{
							return;
						}
						xGrampaOnRoof.xTransform.SetBoth(new Vector2(370f, 11630f));
						iGrampaState = 1;
						iGrampaCounter = 1;
						xGrampaOnRoof.xRenderComponent.fVirtualHeight = 0f;
						xGrampaOnRoof.bIsInteractable = false;
					}
				}
				else
				{
					Program.game.xHUD.iZoneTitleCounter = 0;
				}
				return;
			}
			if (byInstructionID == 5)
			{
				// Needs the Faita named entity to exist. The sword starts 16 units to its right,
				// 11 units above the ground, and Update animates the flight.
				xFaitaSword = Program.game._EffectMaster_AddEffect(new SortedAnimated(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Faita].xTransform.v2Pos + new Vector2(16f, 0f), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FaitaSword));
				xFaitaSword.xRenderComponent.v2OffsetRenderPos.Y = -11f;
				iFaitaSwordCounter = 1;
				return;
			}
			if (byInstructionID == 6)
			{
				iGrampaState = 0;
				iGrampaCounter = 0;
				return;
			}
			if (byInstructionID == 7)
			{
				bSizouTimeRiftSpawned = true;
				// Instruction 9 calls this only when no rift exists yet. A direct call spawns one
				// each time.
				TimeRift timeRift = (TimeRift)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Special_TimeRift, new Vector2(538f, 11323f));
				timeRift.SetInfo("sas");
				Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(538f, 11323f), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_GauntletLightningStrike));
				return;
			}
			if (byInstructionID == 8)
			{
				// Places the sword already lying in its resting animation at a fixed spot. This is
				// used when the thrown-sword sequence did not run.
				if (xFaitaSword == null)
				{
					xFaitaSword = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(2313f, 10195f), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FaitaSword));
					xFaitaSword.xRenderComponent.AsAnimated().SwitchAnimation(1);
				}
			}
			else if (byInstructionID == 9)
			{
				if (!bSizouTimeRiftSpawned)
				{
					OnInstruction(7);
				}
			}
			else if (byInstructionID == 14)
			{
				// Receiving side of the instruction 14 sent by Update when the barracks timer
				// expires.
				Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_CaughtByBarrackGuardPart1);
			}
			else if (byInstructionID == 15)
			{
				Program.game.xLocalPlayer.xGUIStuff.SetBagOfTricks(CAS.GetLibraryText("NoticesAndTips", "BagTips_TaiMingBarrackRift"), CAS.TranslationExists("NoticesAndTips", "BagTips_TaiMingBarrackRift"));
			}
			else if (byInstructionID == 16)
			{
				// 0 and 2 start the 300-frame timer, each with its own warning line. 1 cancels it.
				if (afParams[0] == 0f)
				{
					iGuardInBarracksCounter = 1;
					BarrackGuardSays("GuardChatBubble_CantBeThere");
				}
				else if (afParams[0] == 1f)
				{
					iGuardInBarracksCounter = 0;
				}
				else if (afParams[0] == 2f)
				{
					iGuardInBarracksCounter = 1;
					BarrackGuardSays("GuardChatBubble_CantBeThere2");
				}
			}
			else if (byInstructionID == 17)
			{
				// Runs only until the met flag is set by instruction 18. It adds the on-stairs
				// flag, places the two NPCs and swaps in crown sprites.
				if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_TaiMing_ZhamlaYoungMet))
				{
					Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_TaiMing_ZhamlaYoungOnStairs);
					if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.TaiMing_TessenYoung))
					{
						NPC nPC = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_TessenYoung] as NPC;
						nPC.xTransform.SetBoth(new Vector2(601f, 10425f));
						nPC.xRenderComponent.SwitchAnimation(3);
						nPC = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_ZhamlaYoung] as NPC);
						nPC.xTransform.SetBoth(new Vector2(563f, 10425f));
						nPC.xRenderComponent.SwitchAnimation(1);
						ContentManager regionContent = CAS.RegionContent;
						string sFolder = "Sprites/NPC/";
						NPC nPC2 = (NPC)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_ZhamlaYoung];
						// The existence check covers only TessenYoung, yet ZhamlaYoung is read
						// without one, so both entries are expected together. Slots 0–3 are idle
						// and 4–7 are walk animations.
						nPC2.xRenderComponent.dixAnimations[0] = new Animation(0, 0, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/CrownIdle/Up"), new Vector2(12f, 31f), 4, 1, 24, 35, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC2.xRenderComponent.dixAnimations[1] = new Animation(1, 1, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/CrownIdle/Right"), new Vector2(12f, 31f), 4, 1, 24, 35, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC2.xRenderComponent.dixAnimations[2] = new Animation(2, 2, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/CrownIdle/Down"), new Vector2(12f, 31f), 4, 1, 24, 35, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC2.xRenderComponent.dixAnimations[3] = new Animation(3, 3, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/CrownIdle/Right"), new Vector2(12f, 31f), 4, 1, 24, 35, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						// Slots 3 and 7 reuse the Right textures flipped horizontally, which
						// serves as the Left-facing version.
						nPC2.xRenderComponent.dixAnimations[3].enSpriteEffect = SpriteEffects.FlipHorizontally;
						nPC2.xRenderComponent.dixAnimations[4] = new Animation(4, 0, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/CrownWalk/Up"), new Vector2(9f, 30f), 4, 8, 18, 35, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC2.xRenderComponent.dixAnimations[5] = new Animation(5, 1, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/CrownWalk/Right"), new Vector2(12f, 30f), 4, 8, 22, 34, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC2.xRenderComponent.dixAnimations[6] = new Animation(6, 2, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/CrownWalk/Down"), new Vector2(9f, 31f), 4, 8, 18, 36, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC2.xRenderComponent.dixAnimations[7] = new Animation(7, 3, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/CrownWalk/Right"), new Vector2(10f, 30f), 4, 8, 22, 34, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC2.xRenderComponent.dixAnimations[7].enSpriteEffect = SpriteEffects.FlipHorizontally;
					}
				}
			}
			else if (byInstructionID == 18)
			{
				// Adding Met makes instruction 17 skip its work from then on.
				Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_TaiMing_ZhamlaYoungMet);
				Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._MainStory_TaiMing_ZhamlaYoungOnStairs);
				if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.TaiMing_TessenYoung))
				{
					NPC nPC3 = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_TessenYoung] as NPC;
					nPC3.xTransform.SetBoth(new Vector2(534f, 11087f));
					nPC3.xRenderComponent.SwitchAnimation(2);
					nPC3 = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_ZhamlaYoung] as NPC);
					nPC3.xTransform.SetBoth(new Vector2(684f, 11618f));
					nPC3.xRenderComponent.SwitchAnimation(120);
					nPC3.bLookAtPlayerAtInteraction = false;
					nPC3.xRenderComponent.fVirtualHeight = 0f;
					// Expects a "dummywatcher" entity of this watcher type. It gets hooked to
					// Zhamla's animation 120 to shake at frames 13, 18 and 27.
					Watchers.ShakeRendercomponentAtAnimationFrames shakeRendercomponentAtAnimationFrames = (Watchers.ShakeRendercomponentAtAnimationFrames)Program.game.xLevelMaster.dsxNamedEntities["dummywatcher"];
					shakeRendercomponentAtAnimationFrames.xARC = nPC3.xRenderComponent;
					shakeRendercomponentAtAnimationFrames.liFramesToShakeAt = new List<int>
					{
						13,
						18,
						27
					};
					shakeRendercomponentAtAnimationFrames.bActive = true;
					// (−220, −220) is outside the zone's positive coordinates, which puts the
					// entity out of view.
					Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Anne].xTransform.SetBoth(new Vector2(-220f, -220f));
				}
				// Destroys the flashback crown made by instruction 29 and clears the reference, so
				// instruction 30 does nothing afterward.
				if (xZhamlaFlashbackCrown != null)
				{
					xZhamlaFlashbackCrown.bToBeDestroyed = true;
					xZhamlaFlashbackCrown = null;
				}
			}
			else if (byInstructionID == 19)
			{
				iLockedDoorOpenCounter = 1;
				xZone01LockedDoor.xRenderComponent.AsAnimated().SwitchAnimation(1);
			}
			else if (byInstructionID == 20)
			{
				if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.Evergrind_Guard05))
				{
					Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Guard05].xTransform.SetBoth(new Vector2(-200f, -200f));
				}
			}
			else if (byInstructionID == 21)
			{
				// Needs xTempleGuardian, set by the spawn in Update or by instruction 24.
				xTempleGuardian.EnterBattle();
				xTempleGuardian.xBehaviour.bActive = true;
			}
			else
			{
				if (byInstructionID == 22)
				{
					// Builds a fresh distortion control, starting at grade 0 with manual offset. A
					// full-screen 640×360 haze area is added, and the pulse timer starts at grade
					// 0.05.
					Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
					Program.game.xRenderMaster.xDistortions.fDistortGrade = 0f;
					Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
					Program.game.xRenderMaster.xDistortions.bEffectOn = true;
					OverlayRenderComponent item = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
					Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(item);
					iGuardianDeathDistortionCounter = 1;
					fGuardianDeathDistortionGrade = 0.05f;
					Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip");
					return;
				}
				// Restarts the pulse cycle from count 1 without rebuilding the control. It has an
				// effect only if the control from instruction 22 still exists.
				if (byInstructionID == 23)
				{
					iGuardianDeathDistortionCounter = 1;
					return;
				}
				if (byInstructionID == 24)
				{
					// Brings the boss stage to its final state no matter how far the statue
					// sequence got. It removes the statue and explosion and spawns the boss if it
					// is still missing.
					if (xTempleGuardianStatue != null)
					{
						xTempleGuardianStatue.bToBeDestroyed = true;
					}
					if (xGigaSlimeExplosion != null)
					{
						xGigaSlimeExplosion.bToBeDestroyed = true;
					}
					// A count of 30 or more, or a set reference, means Update already spawned the
					// boss. Because this branch reads the statue's position, SetupStatue must have
					// run.
					if (iTempleGuardianSpawnCounter < 30 && xTempleGuardian == null)
					{
						Enemy.iIDPool = 100;
						Enemy enemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss, xTempleGuardianStatue.xTransform.v2Pos + new Vector2(0f, 12f));
						Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = enemy;
						xTempleGuardian = enemy as Boss;
						enemy.xBehaviour.bActive = false;
						if (CAS.NumberOfPlayers > 1)
						{
							enemy.xBaseStats.iBaseMaxHP = (int)(enemy.xBaseStats.iBaseMaxHP * (0.2f + 0.8f * CAS.NumberOfPlayers));
							enemy.xBaseStats.iHP = enemy.xBaseStats.iBaseMaxHP;
						}
					}
					// Removes the guardian-defeated trigger that SetupStatue created, so it can't
					// fire again.
					foreach (DynamicEnvironment value in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
					{
						if (value is FlagInteractionTrigger && (value as FlagInteractionTrigger).enFlagID == FlagCodex.FlagID._MainStory_TimeTemple_GuardianDefeated)
						{
							(value as FlagInteractionTrigger).bToBeDestroyed = true;
						}
					}
					// Builds the fence only if instruction 0 has not already done so, so no
					// duplicate posts are added.
					if (lxTempleGuardian_FenceParts.Count == 0)
					{
						OnInstruction(0);
					}
					// The counter is set to 0 so Update's spawn block can't spawn a second boss.
					Program.game.xCollisionMaster.UnregisterCollider(colTempleGuardian_PreSpawnStatue);
					iTempleGuardianSpawnCounter = 0;
					return;
				}
				// Restarts the distortion cycle, opens the passage through instruction 27 and
				// moves the boss to (−500, −500), away from the playable area.
				if (byInstructionID == 25)
				{
					OnInstruction(23);
					OnInstruction(27);
					if (xTempleGuardian != null)
					{
						xTempleGuardian.xTransform.v2Pos = new Vector2(-500f, -500f);
					}
				}
				else if (byInstructionID == 26)
				{
					// Ends the boss stage effects: drops the distortion, turns the boss off, gives
					// every living player the NonGhost movement property and sets the two named
					// statics to virtual height 0.
					Program.game.xRenderMaster.xDistortions = null;
					iGuardianDeathDistortionCounter = 0;
					xTempleGuardian.xBehaviour.bActive = false;
					foreach (PlayerView value2 in Program.game.dixPlayers.Values)
					{
						if (!value2.xViewStats.bIsDead)
						{
							value2.xEntity.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
						}
					}
					if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.GuestOrSign08))
					{
						(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign08] as StaticEnvironment).xRenderComponent.fVirtualHeight = 0f;
					}
					if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.GuestOrSign09))
					{
						(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign09] as StaticEnvironment).xRenderComponent.fVirtualHeight = 0f;
					}
				}
				else
				{
					if (byInstructionID == 27)
					{
						// Uses the same flag as instruction 7, so if that rift already exists, no
						// rift is spawned here.
						if (!bSizouTimeRiftSpawned)
						{
							bSizouTimeRiftSpawned = true;
							TimeRift timeRift2 = (TimeRift)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Special_TimeRift, new Vector2(374f, 1660f));
							timeRift2.SetInfo("sas");
						}
						// Opens the passage that instruction 0 closed: the collider goes away, the
						// fence parts play animation 2, and the barracks-rift flag is set.
						Program.game.xCollisionMaster.UnregisterCollider(colTempleGuardianBot);
						for (int i = 0; i < lxTempleGuardian_FenceParts.Count; i++)
						{
							lxTempleGuardian_FenceParts[i].xRenderComponent.AsAnimated().SwitchAnimation(2);
						}
						Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_TaiMing_SecretTimeRiftBarracks);
						return;
					}
					// Mixes between the two named music cues.
					if (byInstructionID == 28)
					{
						Program.game.xSoundSystem.PlayMixCues("TaiMing_Present", "TaiMing_Past");
						return;
					}
					if (byInstructionID == 29)
					{
						// The crown rises at 1.8 per frame with 0.98 damping. Its lifetime is
						// long, so instruction 18 (destroy) or 30 (fade) ends it.
						Vector2 v2Pos2 = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01].xTransform.v2Pos;
						_Effect_MovingAnimated xCrown = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos2, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaCrownDrop, new Vector2(0f, -0.9f) * 2f, 10000, 0, 0.98f));
						xCrown.xRenderComponent.fVirtualHeight = 1100f;
						xZhamlaFlashbackCrown = xCrown;
						xCrown.xRenderComponent.fAlpha = 0.85f;
						xCrown.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
						xCrown.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
						xCrown.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.2f;
						Watchers.GhostWavyEffect watchable = new Watchers.GhostWavyEffect(xCrown.xRenderComponent);
						watchable.v2MainDir = new Vector2(0f, -0.25f);
						Program.game._EntityMaster_AddWatcher(watchable);
						ContentManager regionContent = CAS.RegionContent;
						string sFolder = "Sprites/NPC/";
						// Expects the GuestOrSign01 entry, the same key the boss is stored under
						// after it spawns, to be an NPC here. Its sprites are swapped to the
						// crownless Idle and Walk sets, in the slot layout used in instruction 17.
						NPC nPC4 = (NPC)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01];
						nPC4.xRenderComponent.dixAnimations[0] = new Animation(0, 0, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/Idle/Up"), new Vector2(12f, 31f), 4, 1, 24, 35, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC4.xRenderComponent.dixAnimations[1] = new Animation(1, 1, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/Idle/Right"), new Vector2(12f, 31f), 4, 1, 24, 35, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC4.xRenderComponent.dixAnimations[2] = new Animation(2, 2, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/Idle/Down"), new Vector2(12f, 31f), 4, 1, 24, 35, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC4.xRenderComponent.dixAnimations[3] = new Animation(3, 3, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/Idle/Right"), new Vector2(12f, 31f), 4, 1, 24, 35, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC4.xRenderComponent.dixAnimations[3].enSpriteEffect = SpriteEffects.FlipHorizontally;
						nPC4.xRenderComponent.dixAnimations[4] = new Animation(4, 0, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/Walk/Up"), new Vector2(9f, 30f), 4, 8, 18, 35, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC4.xRenderComponent.dixAnimations[5] = new Animation(5, 1, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/Walk/Right"), new Vector2(12f, 29f), 4, 8, 22, 33, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC4.xRenderComponent.dixAnimations[6] = new Animation(6, 2, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/Walk/Down"), new Vector2(9f, 31f), 4, 8, 18, 36, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC4.xRenderComponent.dixAnimations[7] = new Animation(7, 3, regionContent.Load<Texture2D>(sFolder + "Tai Ming/VIP/Zhamla/Young/Walk/Right"), new Vector2(10f, 29f), 4, 8, 22, 33, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
						nPC4.xRenderComponent.dixAnimations[7].enSpriteEffect = SpriteEffects.FlipHorizontally;
						return;
					}
					if (byInstructionID == 30)
					{
						// Fades the crown from alpha 1 to 0 over 30 frames. The reference is kept
						// until instruction 18 clears it.
						if (xZhamlaFlashbackCrown != null)
						{
							Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xZhamlaFlashbackCrown.xRenderComponent, 30, 1f, 0f));
						}
					}
					else
					{
						if (byInstructionID == 31)
						{
							Program.game.xRenderMaster.xDistortions = null;
							iGuardianDeathDistortionCounter = 0;
							// Final burst: drops the distortion, then sends 65 particles from the
							// same center used by the gathering particles at speeds of 3–12.
							for (int j = 0; j < 65; j++)
							{
								Vector2 v2Direction = Utility.RandomizeVector2Direction(Program.game.randomInVisual);
								SortedAnimated.SortedAnimatedEffects type = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_RiftSpawnParticles;
								_Effect_MovingAnimated om3 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(372f, 1626f), type, v2Direction * (3f + (float)CAS.RandomInVisual.NextDouble() * 9f), 50, 15, 0.94f));
								om3.xRenderComponent.fScale = 1f;
							}
							// A white full-screen flash at 0.8 strength on the above-all layer,
							// together with a 45-frame camera shake.
							Program.game._EntityMaster_AddWatcher(new Watchers.ScreenWideFlashOverlay(Color.White, 0, 0, 28, 0.8f, RenderMaster.SubRenderLayer.AboveAll));
							Program.game.xCamera.SetShake(45);
							return;
						}
						if (byInstructionID == 32)
						{
							iGuardianDeathParticleInsugCounter = 1;
							return;
						}
						if (byInstructionID == 33)
						{
							iGuardianDeathParticleInsugCounter = 0;
							return;
						}
						// Network position and animation sync are turned off before the cutscene,
						// so the cutscene can move the boss.
						if (byInstructionID == 50)
						{
							xTempleGuardian.bSyncNetworkPosition = false;
							xTempleGuardian.bSyncAnimationWithServer = false;
							Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_CursedPriestessDefeated);
							return;
						}
						if (byInstructionID == 51)
						{
							// 1 starts the closing sequence and −1 the idle flicker.
							iCloseRiftCounter = 1;
							return;
						}
						if (byInstructionID == 52)
						{
							iCloseRiftCounter = -1;
						}
					}
				}
			}
		}

		/// <summary>
		/// Places the guardian statue and what goes with it: a flag trigger over the statue for the
		/// guardian-defeated flag, an examine icon, and the blocking collider.
		/// </summary>
		public void SetupStatue()
		{
			xTempleGuardianStatue = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(369f, 1650f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_Statue, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			FlagInteractionTrigger flagInteractionTrigger = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Special_FlagInteractionTrigger, Vector2.Zero) as FlagInteractionTrigger;
			// The trigger box (350, 1629, 39, 52) spans the statue area. Instruction 24 destroys
			// this trigger.
			flagInteractionTrigger.SetInfo(new BoxCollider(new Rectangle(350, 1629, 39, 52)), 0, FlagCodex.FlagID._MainStory_TimeTemple_GuardianDefeated, 0);
			Program.game._SpecialConditions_AddExamineIcon(new Vector2(379f, 1602f), new Rectangle(290, 1585, 148, 149), 1);
			// Stays registered until instruction 24 unregisters it.
			Program.game.xCollisionMaster.RegisterStaticCollider(colTempleGuardian_PreSpawnStatue);
		}
	}
}
