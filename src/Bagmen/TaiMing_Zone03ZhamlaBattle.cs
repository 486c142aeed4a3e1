/*
 * Runs the visuals, sound and timed gameplay changes of a boss fight set in a courtyard placed
 * about 10000 units down the world's Y axis. OnAdd builds the scenery once: floating debris,
 * burnable plants with burned copies, and a hidden burned background. OnInstruction takes numbered
 * instructions, some with float parameters, and mostly arms a counter or state field, spawns a
 * burst of effects, or changes render, sound and level settings directly. Update runs once per
 * tick, advances every armed counter, fires effects at fixed tick values and disarms counters when
 * their sequence ends. RenderBottomLine and RenderRipple draw from the same counters, so what they
 * show follows the state Update leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;

namespace Bagmen
{
	/// <summary>
	/// All timing is counted in Update calls. For most counters in this class, 0 means the sequence
	/// is idle, 1 means it was just armed, and Update increments it while it is above 0.
	/// </summary>
	public class TaiMing_Zone03ZhamlaBattle : Bagman
	{
		/// <summary>
		/// Pitch value for the priest beam loop. Update raises the current value by 0.05 per tick
		/// while it is below the target. Instruction 58 sets both values together, so they start
		/// out equal.
		/// </summary>
		public float fCurrentPriestBeamCuePitch = -2f;
		public float fTargetPriestBeamCuePitch = -2f;

		/// <summary>
		/// Snapshot of the playfield taken by PreRenderParty. Instruction 40 disposes the previous
		/// target and allocates a fresh 640x360 one on each barrier hit, and RenderRipple samples a
		/// strip of it.
		/// </summary>
		public RenderTarget2D rt2dSourceForRipple;
		/// <summary>
		/// rcDelegate runs RenderRipple and PreRenderParty. It is created again on each barrier hit
		/// and unregistered by Update when iRippleCounter passes 60.
		/// </summary>
		public DelegateRenderComponent rcDelegate;
		/// <summary>
		/// Only read here for its camera offset, which the draw methods use to turn world
		/// coordinates into screen coordinates.
		/// </summary>
		public DelegateRenderComponent rcBottomRipple;
		/// <summary>
		/// Ticks since the last barrier hit: 1 when armed and cleared to 0 after tick 60.
		/// RenderRipple turns it into shader time (counter / 60, so 30 gives 0.5), and
		/// RenderBottomLine stretches the barrier while it is between 1 and 19.
		/// </summary>
		public int iRippleCounter;
		/// <summary>
		/// World position of the current barrier hit. It is chosen by instruction 40 from the
		/// number of cracks so far and becomes the ripple's centre in RenderRipple.
		/// </summary>
		public Vector2 v2RipplePosition;

		public DynamicLight xZhamlaLight;
		public SoundSystem.CueWrapper cuePriestBeamLoop;
		public SoundSystem.CueWrapper cueFireAmbienceLoop;

		public SortedAnimated xRiftArtifactPast;
		public SortedAnimated xRiftArtifactPresent;

		/// <summary>
		/// Read by RenderBottomLine. The appear counter brings the barrier to full height by tick
		/// 20. The disappear counter fades it out over 80 ticks and also makes Update release one
		/// stored fire per tick.
		/// </summary>
		public int iBarrierAppearCounter;
		public int iBarrierDisappearCounter;

		/// <summary>
		/// Counters for the player fade-out (instruction 43) and fade-in (instruction 48). Both
		/// drive the StaticDistortRC copies in lxPlayerDistorts, one per player.
		/// </summary>
		public int iPlayerAppearCounter;
		public int iPlayerDisappearCounter;
		public List<StaticDistortRC> lxPlayerDistorts = new List<StaticDistortRC>();
		/// <summary>
		/// Arrival spots for the fade-in, appended by instruction 48 and read by index in Update.
		/// </summary>
		private List<Vector2> lv2PlayerAppearPositions = new List<Vector2>();

		/// <summary>
		/// Every plant created by AddBurnable. GoInferno calls Burn on each one, and each plant
		/// then applies its own delay and burn time.
		/// </summary>
		public List<BurnableEnvironment> lxBurnableEnvironment = new List<BurnableEnvironment>();
		/// <summary>
		/// Fires spawned by the sweep inside recCutsceneFireArea. Once iBarrierDisappearCounter
		/// runs, Update scales one of them out per tick, oldest first.
		/// </summary>
		private List<SortedAnimated> lxFireToDisappearInCutscene = new List<SortedAnimated>();

		public SortedAnimated xTessenSigns;

		/// <summary>
		/// Half-scale shadow that follows the main character's transform. It is created on the
		/// first Update and only put on the shadow layer during the pickup sequence.
		/// </summary>
		public StaticRenderComponent xPlayerShadowRC;

		/// <summary>
		/// Fire textures loaded in OnAdd. xBurnedBkg starts fully transparent in the below-sorted
		/// layer and fades in during the inferno.
		/// </summary>
		public Texture2D txBrinnLys;
		public Texture2D txBrinnPartiklarA;
		public Texture2D txBrinnPartiklarB;
		public Texture2D txBrinnSmokeMask;
		public StaticEnvironment xBurnedBkg;

		/// <summary>
		/// One counter per priest for the sealing beam sequence. Instruction 58 arms them in
		/// groups, and Update runs the same timeline for each.
		/// </summary>
		public int iBlastFeitCounter;
		public int iBlastPreiaCounter;
		public int iBlastTealCounter;
		public int iBlastShinsaiCounter;
		public int iBlastAnkinCounter;

		/// <summary>
		/// Started at 1 by instruction 74. Update counts it up to 20 while lifting the level
		/// darkness.
		/// </summary>
		public int iZhamlaDarknessFades;
		/// <summary>
		/// Tick count of the fire sweep: 0 when idle. The sweep covers ticks 1 to 30, after which
		/// Update sets it back to 0.
		/// </summary>
		public int iFireStarter;
		/// <summary>
		/// Pixels of the fire mask texture. Once it is non-null, RenderBottomLine also treats the
		/// fire as started, and instruction 55 skips starting the fire again.
		/// </summary>
		private Color[] acolFireAllowed;
		/// <summary>
		/// Ramps from 1 to 60 and then holds at 60, keeping the orange tint at full strength until
		/// instruction 56 or 61 clears it.
		/// </summary>
		public int iInfernoCounter;
		public int iRiftCounter;
		/// <summary>
		/// Selects the distortion behaviour in Update: 0 off, 1 a 50-tick swell followed by
		/// removal, 2 and 5 repeating rips, 4 a single burst ending at tick 150, 3 and -1 plain
		/// decay. iRiftCounter is reset whenever a state is entered.
		/// </summary>
		public int iRiftState;
		/// <summary>
		/// Working distortion strength. Update copies it into xDistortions.fDistortGrade each tick
		/// while a distortion state runs.
		/// </summary>
		public float fDistortGrade;
		private int iRandomSmokeFromStuffCounter;
		/// <summary>
		/// Armed by instruction 52. At tick 60 it clears burning and loads the after-fight
		/// cutscene.
		/// </summary>
		public int iZhamlaDefeatedCounter;
		/// <summary>
		/// Armed by instruction 59. Cleared by the blast sequence at its beam tick and by
		/// instructions 61 and 63.
		/// </summary>
		public int iZhamlaPickupPlayerCounter;
		/// <summary>
		/// Armed by instruction 60. Runs the blast timeline and goes to -1, then 0, when the player
		/// lands.
		/// </summary>
		public int iZhamlaBlastCounter;
		public int iZhamlaPreBlastCounter;
		/// <summary>
		/// Stage (1 to 4) and tick count of the transformation effects. Both are set by instruction
		/// 67, and the counter is reset by instruction 70.
		/// </summary>
		public int iZhamlaTransformEffectStage;
		public int iZhamlaTransformEffectCounter;
		public SortedAnimated xZhamlaSword;
		/// <summary>
		/// Set by instruction 2. Instruction 55 starts the battle loop song only while this is
		/// still false.
		/// </summary>
		public bool bStartedPlayingZhamlaBattleThemeNaturally;
		/// <summary>
		/// Created with the fixed seed 11 on the first sweep tick. Fire jitter and animation timing
		/// then follow the same number sequence on each run.
		/// </summary>
		private Random ranFireStarter;

		/// <summary>
		/// Dash fires spawned right of x 320. The blast sequence marks them all for destruction at
		/// its hit tick.
		/// </summary>
		public List<SortedAnimated> lxRemoveWhenZhamlaGetsBlasted = new List<SortedAnimated>();
		/// <summary>
		/// Up to four crack effects. The count picks the next hit spot and crack variant in
		/// instruction 40.
		/// </summary>
		private List<SortedAnimated> lxShieldCracks = new List<SortedAnimated>();
		/// <summary>
		/// Bag of the direction indices still unused in the current round of eight. It is refilled
		/// by GetZhamlaLineEffectDirection.
		/// </summary>
		private List<int> liZhamlaLineEffectDirections = new List<int>();
		private List<FloatingPiece> lxFloatingPieces = new List<FloatingPiece>();

		/// <summary>
		/// Builds the scene once. Most positions add v2Excess (0, 10000), which puts them in the
		/// same band near Y 10000 that the light, ripple, fire mask and colliders use.
		/// </summary>
		public override void OnAdd()
		{
			CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Temple Guardian/SuperAttack/Signs");

			Vector2 v2Excess = new Vector2(0f, 10000f);

			// Instructions 41 and 55 load this same mask again through Program.game.Content to
			// read its pixels. This load goes through CAS.RegionContent, and its result is not
			// kept.
			CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone03/Outside/firestarter");

			// Ambient light at (320, 10307), the same Y at which the dash's burned ground is
			// placed in the courtyard.
			xZhamlaLight = Program.game._DynamicLight_CreateAmbientLight(new Vector2(320f, 10307f), 1f);

			// Eleven debris pieces. Each gets an asset, a world position, a sprite origin offset
			// and the height it rises to when lifted. For example, the first rises 7 units and
			// CrateRedA rises 22.
			lxFloatingPieces.Add(new FloatingPiece("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/CrateYellowE", new Vector2(436f, 10270f), new Vector2(11f, 11f), 7f));
			lxFloatingPieces.Add(new FloatingPiece("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/CrateRedA", new Vector2(417f, 10270f), new Vector2(9f, 2f), 22f));
			lxFloatingPieces.Add(new FloatingPiece("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/CrateYellowD", new Vector2(216f, 10288f), new Vector2(10f, 3f), 13f));
			lxFloatingPieces.Add(new FloatingPiece("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/CrateBlackA", new Vector2(194f, 10289f), new Vector2(6f, 1f), 13f));
			lxFloatingPieces.Add(new FloatingPiece("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/CrateRedD", new Vector2(193f, 10299f), new Vector2(4f, 2f), 6f));
			lxFloatingPieces.Add(new FloatingPiece("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/CrateRedF", new Vector2(175f, 10312f), new Vector2(4f, 2f), 5f));
			lxFloatingPieces.Add(new FloatingPiece("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/CrateYellowB", new Vector2(451f, 10280f), new Vector2(4f, 2f), 7f));
			lxFloatingPieces.Add(new FloatingPiece("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/CrateRedG", new Vector2(449f, 10308f), new Vector2(7f, 2f), 4f));
			lxFloatingPieces.Add(new FloatingPiece("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/GlassPieceA", new Vector2(201f, 10306f), new Vector2(2f, 2f), 18f));
			lxFloatingPieces.Add(new FloatingPiece("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/GlassPieceB", new Vector2(203f, 10312f), new Vector2(3f, 2f), 14f));
			lxFloatingPieces.Add(new FloatingPiece("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/GlassPieceC", new Vector2(194f, 10311f), new Vector2(1f, 1f), 22f));

			// Fire overlay textures kept in fields. Their draws are not made by the methods shown
			// here.
			txBrinnLys = CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone03/Outside/brinn_lys");
			txBrinnPartiklarA = CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone03/Outside/brinn_partiklar");
			txBrinnPartiklarB = CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone03/Outside/brinn_partiklar2");
			txBrinnSmokeMask = CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone03/Outside/brinn_smokemask2");

			// Loaded at the courtyard offset, then moved from its default registration into the
			// below-sorted layer. It stays invisible at alpha 0 until inferno tick 20 starts a
			// 300-tick fade-in.
			xBurnedBkg = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone03_CourtyardPast_Burned", Vector2.Zero + new Vector2(0f, 10000f), Vector2.Zero, 0f);
			xBurnedBkg.xRenderComponent.Unregister();
			Program.game.xRenderMaster.RegisterBelowSorted(xBurnedBkg.xRenderComponent);
			xBurnedBkg.xRenderComponent.fAlpha = 0f;

			//foliage
			AddBurnable("Sprites/Environment/Tai Ming/Past/BushSmallFlowers_c", "Bkg/Zone016_TimeTemple/Zone03/Burned/BushSmall", new Vector2(15f, 35f), new Vector2(160f, 532f) + v2Excess, 80, 120);
			// Arguments are the living sprite, its burned replacement, the sprite origin, the
			// position, the delay before burning and the burn time. For example, the medium plant
			// waits 40 ticks and burns for 50.
			AddBurnable("Sprites/Environment/Tai Ming/Past/Plant_medium", "Bkg/Zone016_TimeTemple/Zone03/Burned/PlantMedium", new Vector2(13f, 13f), new Vector2(511f, 531f) + v2Excess, 40, 50);
			AddBurnable("Sprites/Environment/Tai Ming/Past/Plant_medium", "Bkg/Zone016_TimeTemple/Zone03/Burned/PlantMedium", new Vector2(13f, 13f), new Vector2(481f, 272f) + v2Excess, 40, 50);
			AddBurnable("Sprites/Environment/Tai Ming/Past/Plant_medium", "Bkg/Zone016_TimeTemple/Zone03/Burned/PlantMedium", new Vector2(13f, 13f), new Vector2(89f, 507f) + v2Excess, 40, 50);

			AddBurnable("Sprites/Environment/Tai Ming/Past/Plant_small", "Bkg/Zone016_TimeTemple/Zone03/Burned/PlantSmall", new Vector2(12f, 13f), new Vector2(128f, 538f) + v2Excess, 30, 30);
			AddBurnable("Sprites/Environment/Tai Ming/Past/Plant_small", "Bkg/Zone016_TimeTemple/Zone03/Burned/PlantSmall", new Vector2(12f, 13f), new Vector2(557f, 523f) + v2Excess, 30, 30);
			AddBurnable("Sprites/Environment/Tai Ming/Past/Plant_small", "Bkg/Zone016_TimeTemple/Zone03/Burned/PlantSmall", new Vector2(12f, 13f), new Vector2(557f, 523f) + v2Excess, 30, 30);

			AddBurnable("Sprites/Environment/Tai Ming/Past/Tree_a", "Bkg/Zone016_TimeTemple/Zone03/Burned/Tree_a", new Vector2(50f, 98f), new Vector2(523f, 285f) + v2Excess, 220, 320);
			AddBurnable("Sprites/Environment/Tai Ming/Past/Tree_a", "Bkg/Zone016_TimeTemple/Zone03/Burned/Tree_a", new Vector2(50f, 98f), new Vector2(126f, 511f) + v2Excess, 150, 320);
			Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone03/Burned/Tree_a", new Vector2(523f, 285f), new Vector2(50f, 98f), 0f);
			Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone03/Burned/Tree_a", new Vector2(126f, 511f), new Vector2(50f, 98f), 0f);

			AddBurnable("Sprites/Environment/Tai Ming/Past/BushBigFlowers_a", "Bkg/Zone016_TimeTemple/Zone03/Burned/BushBig", new Vector2(22f, 44f), new Vector2(535f, 514f) + v2Excess, 120, 140);

			AddBurnable("Sprites/Environment/Tai Ming/Past/PineSmall_b", "Bkg/Zone016_TimeTemple/Zone03/Burned/PineSmall", new Vector2(14f, 28f), new Vector2(128f, 294f) + v2Excess, 120, 140);
			AddBurnable("Sprites/Environment/Tai Ming/Past/PineMedium_a", "Bkg/Zone016_TimeTemple/Zone03/Burned/PineMedium", new Vector2(15f, 37f), new Vector2(97f, 287f) + v2Excess, 160, 140);
			AddBurnable("Sprites/Environment/Tai Ming/Past/PineMedium_b", "Bkg/Zone016_TimeTemple/Zone03/Burned/PineMedium", new Vector2(15f, 37f), new Vector2(545f, 408f) + v2Excess, 180, 140);
			AddBurnable("Sprites/Environment/Tai Ming/Past/PineLarge_b", "Bkg/Zone016_TimeTemple/Zone03/Burned/PineLarge", new Vector2(16f, 50f), new Vector2(115f, 270f) + v2Excess, 220, 140);
			// Sixteen bush spots in three groups: three on the left edge, ten along the bottom,
			// three on the right edge.
			List<Vector2> lv2BushPositions = new List<Vector2>()
			{
				new Vector2(95f, 362f),
				new Vector2(86f, 385f),
				new Vector2(89f, 406f),

				new Vector2(217f, 508f),
				new Vector2(237f, 512f),
				new Vector2(201f, 525f),
				new Vector2(224f, 533f),
				new Vector2(249f, 534f),
				new Vector2(394f, 515f),
				new Vector2(391f, 534f),
				new Vector2(416f, 510f),
				new Vector2(413f, 530f),
				new Vector2(437f, 523f),

				new Vector2(539f, 355f),
				new Vector2(538f, 332f),
				new Vector2(537f, 311f)
			};

			// Delays are staggered by list position as 10 + 5 * i, so the first bush ignites at
			// tick 10 and the sixteenth at 85. All of them burn for 60 ticks. These bushes pass
			// "nulltex" as their burned asset.
			for (int i = 0; i < lv2BushPositions.Count; i++)
			{
				AddBurnable("Sprites/Environment/Forest/Bush", "nulltex", new Vector2(10f, 12f), lv2BushPositions[i] + v2Excess, 10 + 5 * i, 60);
			}
		}

		/// <summary>
		/// Spawns the burnable at v2Position and records it for GoInferno. It then places static
		/// copies of the burned asset 4000 and 8000 units further down in Y, the same step
		/// instructions 53 and 54 use when moving the players.
		/// </summary>
		public void AddBurnable(string sAsset, string sBurnedAsset, Vector2 v2Offset, Vector2 v2Position, int iBurnDelay, int iBurnTime)
		{
			BurnableEnvironment burnable = (BurnableEnvironment)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BurnableEnvironment, v2Position);
			burnable.SetInfo(sAsset, sBurnedAsset, v2Offset);
			burnable.iDelayBeforeBurnStart = iBurnDelay;
			burnable.iBurnTime = iBurnTime;
			lxBurnableEnvironment.Add(burnable);

			Program.game._LoadObject_LoadArbitraryStatic(sBurnedAsset, v2Position + new Vector2(0, 4000), v2Offset, 0f);
			Program.game._LoadObject_LoadArbitraryStatic(sBurnedAsset, v2Position + new Vector2(0, 8000), v2Offset, 0f);
		}

		/// <summary>
		/// Pre-render hook for rcDelegate. It copies whatever RenderMaster.rt2dPlayfieldTarget
		/// holds into rt2dSourceForRipple, then takes rcDelegate off the prerender queue. The
		/// snapshot is therefore taken once per barrier hit, and RenderRipple keeps drawing from it
		/// for the rest of the ripple.
		/// </summary>
		public void PreRenderParty(SpriteBatch spriteBatch, GraphicsDevice graphics)
		{
			graphics.SetRenderTarget(rt2dSourceForRipple);
			graphics.Clear(Color.Transparent);
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

			spriteBatch.Draw(RenderMaster.rt2dPlayfieldTarget, Vector2.Zero, null, Color.White);

			spriteBatch.End();

			Program.game.xRenderMaster.RemoveFromPrerenderQueue(rcDelegate);
		}

		/// <summary>
		/// Draws the barrier band along the arena's top edge near Y 10257, and expects the caller's
		/// SpriteBatch to be open. It ends that batch, draws the barrier texture through the
		/// SinuswaveBottom shader, and returns with a new plain Immediate batch open, so the
		/// caller's later End still pairs up. Both early returns happen before the first End,
		/// leaving the caller's batch untouched.
		/// </summary>
		public void RenderBottomLine(SpriteBatch spriteBatch)
		{
			if (iBarrierAppearCounter == 0)
			{
				return;
			}

			// fProgress is the part of the band still hidden. At appear counter 10 it is 1 - 0.5 =
			// 0.5, so iTo is 52 and the band is 53 pixels tall. From counter 20 on it is 0, and
			// instruction 55's value of 1000 jumps straight there.
			float fProgress = 1f - Math.Min(iBarrierAppearCounter / 20f, 1f);
			float fAlphaGrade = 1f;

			// While disappearing, fProgress instead grows with the counter and alpha falls with
			// it. At counter 40 both are 0.5, and from counter 80 the method draws nothing.
			if (iBarrierDisappearCounter > 0)
			{
				fProgress = Math.Max(iBarrierDisappearCounter / 80f, 0f);
				fAlphaGrade = 1f - fProgress;
				if (fProgress >= 1f)
				{
					return;
				}
			}

			// iTo trims the 105-pixel band from its top. The rectangles below span iFromExtra -
			// iTo pixels, starting iTo pixels below the band's top.
			int iTo = (int)(fProgress * 105f);
			int iFromExtra = 105;
			Vector2 v2Excess = new Vector2(0f, 8f);

			// Pale blue base strip. Subtracting the camera's top-left turns world coordinates into
			// screen coordinates, the same conversion used by every draw in this method.
			spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(40 - (int)rcBottomRipple.xCamera.v2TopLeft.X, (int)v2Excess.Y + iTo + 167 - iFromExtra + 90 + 10000 - (int)rcBottomRipple.xCamera.v2TopLeft.Y, 600, iFromExtra - iTo), new Color(151, 209, 254) * 0.3f);
			spriteBatch.End();

			Effect RipplingBottom = Program.game.dsxEffects["SinuswaveBottom"].xEffect;
			float fTime = Program.game.xStateMaster.iInGameFrameUpdates / 60f;
			float fScaleExtra = 1f;
			// fScaleExtra stretches the barrier vertically and also feeds the shader's extrared
			// parameter. During the fire sweep it goes from 1 + 1/30 at tick 1 to 2 at tick 30,
			// and stays at 2 after the sweep. After a barrier hit it eases from 2 back toward 1;
			// ripple tick 10 gives 1.5.
			if (acolFireAllowed != null)
			{
				if(iFireStarter > 0)
				{
					fScaleExtra = 1f + 1f * iFireStarter / 30f;
				}
				else
				{
					fScaleExtra = 2f;
				}
			}
			else if (iRippleCounter > 0 && iRippleCounter < 20)
			{
				fScaleExtra = 2f - iRippleCounter / 20f;
			}

			// progress is in-game seconds divided by 30, so the wave pattern follows total game
			// time rather than any counter in this class.
			RipplingBottom.Parameters["progress"].SetValue(fTime / 30.0f);
			RipplingBottom.Parameters["wavewidth"].SetValue(0.3f);
			RipplingBottom.Parameters["extrared"].SetValue(fScaleExtra);

			// Texture slot 1 gets the distortion map with wrapped sampling, next to the sprite
			// texture in slot 0, for the shader to read.
			Program.game.GraphicsDevice.Textures[1] = Program.game.Content.Load<Texture2D>("distortiontest");
			Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointWrap;

			spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, RipplingBottom);
			// topInstead is 0 for the upright copy, drawn with its origin at its bottom edge, and
			// 1 for the flipped copy below it. Immediate sort mode makes each parameter change
			// apply to the next Draw.
			RipplingBottom.Parameters["topInstead"].SetValue(0);

			Texture2D txSource = CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone03/Outside/barrierbot");
			spriteBatch.Draw(txSource, new Vector2(40f, 257f) + new Vector2(0f, 10000f) + v2Excess - rcBottomRipple.xCamera.v2TopLeft, null, Color.White * 0.7f * fAlphaGrade, 0f, new Vector2(0, txSource.Height), new Vector2(1.3f, fScaleExtra), SpriteEffects.None, 0);
			RipplingBottom.Parameters["topInstead"].SetValue(1);

			// The mirrored copy is drawn only while the band is at least 61 pixels tall, that is,
			// while iTo is below 45.
			if (iTo < 45)
			{
				spriteBatch.Draw(txSource, new Vector2(40f, 257f + iTo - iFromExtra) + v2Excess + new Vector2(0f, 10000f) - rcBottomRipple.xCamera.v2TopLeft, null, Color.White * 0.7f * fAlphaGrade, 0f, new Vector2(0, 0), new Vector2(1.3f, fScaleExtra), SpriteEffects.FlipVertically, 0);
			}

			spriteBatch.End();
			// Reopens a plain Immediate batch without the shader. This is the batch the caller
			// finds open after the method returns.
			spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);

			// White cover whose alpha follows iTo / 90, fading it in as the band shrinks; iTo 45
			// gives 0.5. At iTo 0 the cover is skipped.
			if (iTo > 0)
			{
				spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(40 - (int)rcBottomRipple.xCamera.v2TopLeft.X, (int)v2Excess.Y + 257 - iFromExtra + iTo + 10000 - (int)rcBottomRipple.xCamera.v2TopLeft.Y, 600, iFromExtra - iTo), Color.White * (iTo / 90f) * fAlphaGrade);
			}
		}

		/// <summary>
		/// Draw callback for rcDelegate. It redraws a 640x90 strip of the snapshot through the
		/// ForceFieldRipple shader. Like RenderBottomLine, it ends the caller's batch and leaves a
		/// plain Immediate batch open.
		/// </summary>
		public void RenderRipple(SpriteBatch spriteBatch)
		{
			Effect RipplingFog = Program.game.dsxEffects["ForceFieldRipple"].xEffect;
			Texture2D txRippled = rt2dSourceForRipple;

			// Shader time follows iRippleCounter, so each hit's wave starts at 0 and reaches 1
			// when Update clears the counter after tick 60.
			float fTime = iRippleCounter / 60f;
			Vector2 v2True = v2RipplePosition + new Vector2(0f, 0f) - rcDelegate.xCamera.v2TopLeft;
			// Dividing by the 640x360 screen size gives the ripple source as a 0-to-1 texture
			// coordinate. A hit at screen point (320, 90) becomes (0.5, 0.25).
			Vector2 v2CenterCoordinate = (v2True) / new Vector2(640f, 360f);

			RipplingFog.Parameters["progress"].SetValue(fTime);
			RipplingFog.Parameters["wavewidth"].SetValue(0.3f);
			RipplingFog.Parameters["displacement"].SetValue(0.01f);
			RipplingFog.Parameters["v2RippleSourceCoord"].SetValue(v2CenterCoordinate);

			spriteBatch.End();
			spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, RipplingFog);

			// Source rows start at world Y 10160 converted to screen space. The strip is drawn at
			// world Y 10167, 7 pixels lower, at 70% opacity.
			spriteBatch.Draw(txRippled, new Vector2(0f, 10167 - (int)rcBottomRipple.xCamera.v2TopLeft.Y), new Rectangle?(new Rectangle(0, 10160 - (int)rcDelegate.xCamera.v2TopLeft.Y, 640, 90)), Color.White * 0.7f, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

			spriteBatch.End();
			spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
		}

		/// <summary>
		/// Starts the burning stage. It drops any lifted debris, starts the fire ambience loop and
		/// keeps its handle for instruction 53 to stop, arms iInfernoCounter, and turns on inferno
		/// rendering. It then lowers each existing crack's virtual height by 5 and tells every
		/// burnable to burn. Instructions 41 and 55 call it.
		/// </summary>
		public void GoInferno()
		{
			foreach (FloatingPiece fpiece in lxFloatingPieces)
			{
				fpiece.Fall();
			}

			//start the fire sound
			cueFireAmbienceLoop = Program.game.xSoundSystem.PlayTrackableInterfaceCue("ZhamlaFireAmbience");

			iInfernoCounter = 1;
			Program.game.xRenderMaster.bInfernoRender = true;
			for (int i = 0; i < lxShieldCracks.Count; i++)
			{
				lxShieldCracks[i].xRenderComponent.fVirtualHeight -= 5f;
			}
			for (int i = 0; i < lxBurnableEnvironment.Count; i++)
			{
				lxBurnableEnvironment[i].Burn();
			}
		}

		/// <summary>
		/// Shuffle bag over the eight 45-degree directions. Each call removes one random remaining
		/// index, and the list is refilled only when empty, so every round of eight calls returns 0
		/// to 7 once each in random order. Callers read the remaining count afterwards to pick the
		/// line size.
		/// </summary>
		public int GetZhamlaLineEffectDirection()
		{
			if (liZhamlaLineEffectDirections.Count == 0)
			{
				liZhamlaLineEffectDirections = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7 };
			}

			int iChosenDirection = liZhamlaLineEffectDirections[CAS.RandomInVisual.Next(liZhamlaLineEffectDirections.Count)];
			liZhamlaLineEffectDirections.Remove(iChosenDirection);
			return iChosenDirection;
		}

		/// <summary>
		/// Per-tick driver. Each block advances its own counter only while armed, so several
		/// sequences can overlap within one tick. Block order matters where they touch: the blast
		/// block clears iZhamlaPickupPlayerCounter at its beam tick, so the pickup block further
		/// down no longer runs that same tick.
		/// </summary>
		public override void Update()
		{
			// Floating pieces are stepped first, every tick, whether they are lifting, falling or
			// at rest.
			foreach (FloatingPiece fpiece in lxFloatingPieces)
			{
				fpiece.Update();
			}

			// The shadow is built once, the first time Update runs, from the main character's
			// transform, then scaled to half and offset by (4, 8).
			if (xPlayerShadowRC == null)
			{
				xPlayerShadowRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Ancient Mimic/Stage 2/Golden Shower/Items/Chili/Shadow"), Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform);
				xPlayerShadowRC.fScale = 0.5f;
				xPlayerShadowRC.v2Offset.X += 4f;
				xPlayerShadowRC.v2Offset.Y += 8f;
			}

			//priests sealing beams
			if (iBlastFeitCounter > 0)
			{
				// Each priest's timeline: at tick 4, ten beam effects stacked 50 pixels apart
				// upward (offsets 0 to -450) at the priest's position. At tick 20 the priest
				// switches to animation 111. At tick 24 there is a camera shake of 30 and a ground
				// seal effect. The counter keeps rising afterwards with no further effects.
				iBlastFeitCounter++;
				if (iBlastFeitCounter == 4)
				{
					for (int i = 0; i < 10; i++)
					{
						SortedAnimated xBeam = Program.game._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PriestFeit).xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SealingBeam, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
						// All ten segments share the priest's position. Only v2OffsetRenderPos
						// moves where each one is drawn.
						xBeam.xRenderComponent.fVirtualHeight = -1f;
						xBeam.xRenderComponent.v2OffsetRenderPos.Y = -50 * i;
					}
				}
				if (iBlastFeitCounter == 20)
				{
					(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PriestFeit) as NPC).xRenderComponent.SwitchAnimation(111);
				}
				if (iBlastFeitCounter == 24)
				{
					Program.game.xCamera.SetShake(30);
					Program.game._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PriestFeit).xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SealingGroundSeal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				}
			}
			// Same timeline for TaiMing_PriestessPreia. The five priest blocks differ only in
			// their counter and named entity, so a timing change has to be made in all five.
			if (iBlastPreiaCounter > 0)
			{
				iBlastPreiaCounter++;
				if (iBlastPreiaCounter == 4)
				{
					for (int i = 0; i < 10; i++)
					{
						SortedAnimated xBeam = Program.game._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PriestessPreia).xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SealingBeam, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
						xBeam.xRenderComponent.fVirtualHeight = -1f;
						xBeam.xRenderComponent.v2OffsetRenderPos.Y = -50 * i;
					}
				}
				if (iBlastPreiaCounter == 20)
				{
					(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PriestessPreia) as NPC).xRenderComponent.SwitchAnimation(111);
				}
				if (iBlastPreiaCounter == 24)
				{
					Program.game.xCamera.SetShake(30);
					Program.game._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PriestessPreia).xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SealingGroundSeal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				}
			}
			if (iBlastShinsaiCounter > 0)
			{
				iBlastShinsaiCounter++;
				if (iBlastShinsaiCounter == 4)
				{
					for (int i = 0; i < 10; i++)
					{
						SortedAnimated xBeam = Program.game._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PriestMaster).xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SealingBeam, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
						xBeam.xRenderComponent.fVirtualHeight = -1f;
						xBeam.xRenderComponent.v2OffsetRenderPos.Y = -50 * i;
					}
				}
				if (iBlastShinsaiCounter == 20)
				{
					(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PriestMaster) as NPC).xRenderComponent.SwitchAnimation(111);
				}
				if (iBlastShinsaiCounter == 24)
				{
					Program.game.xCamera.SetShake(30);
					Program.game._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PriestMaster).xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SealingGroundSeal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				}
			}
			if (iBlastAnkinCounter > 0)
			{
				iBlastAnkinCounter++;
				if (iBlastAnkinCounter == 4)
				{
					for (int i = 0; i < 10; i++)
					{
						SortedAnimated xBeam = Program.game._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PadawanAnkin).xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SealingBeam, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
						xBeam.xRenderComponent.fVirtualHeight = -1f;
						xBeam.xRenderComponent.v2OffsetRenderPos.Y = -50 * i;
					}
				}
				if (iBlastAnkinCounter == 20)
				{
					(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PadawanAnkin) as NPC).xRenderComponent.SwitchAnimation(111);
				}
				if (iBlastAnkinCounter == 24)
				{
					Program.game.xCamera.SetShake(30);
					Program.game._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PadawanAnkin).xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SealingGroundSeal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				}
			}
			if (iBlastTealCounter > 0)
			{
				iBlastTealCounter++;
				if (iBlastTealCounter == 4)
				{
					for (int i = 0; i < 10; i++)
					{
						SortedAnimated xBeam = Program.game._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PriestessTeal).xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SealingBeam, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
						xBeam.xRenderComponent.fVirtualHeight = -1f;
						xBeam.xRenderComponent.v2OffsetRenderPos.Y = -50 * i;
					}
				}
				if (iBlastTealCounter == 20)
				{
					(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PriestessTeal) as NPC).xRenderComponent.SwitchAnimation(111);
				}
				if (iBlastTealCounter == 24)
				{
					Program.game.xCamera.SetShake(30);
					Program.game._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_PriestessTeal).xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_SealingGroundSeal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				}
			}

			//zhamla transformation
			if (iZhamlaTransformEffectStage == 1)
			{
				// Stage 1: from tick 91, a small orb particle every 8 ticks, and a line effect
				// every 20 ticks rotated to one of eight directions from the bag.
				iZhamlaTransformEffectCounter++;
				// The centre is read again every tick, 11 units above the NPC, so the effects
				// follow the NPC if it moves.
				Vector2 v2Center = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult).xTransform.v2Pos + new Vector2(0f, -11f);
				if (iZhamlaTransformEffectCounter > 90 && iZhamlaTransformEffectCounter % 8 == 0)
				{
					SortedAnimated.SortedAnimatedEffects enParticle = Utility.RandomizeAnEnumFromSelected<SortedAnimated.SortedAnimatedEffects>(CAS.RandomInVisual, new SortedAnimated.SortedAnimatedEffects[] { SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall });
					Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
					// Particles start 20 to 34 units out in a random direction and move inward at
					// distance / 24 per tick for distance / speed ticks. Each therefore reaches
					// the centre after about 24 ticks whatever its distance; 30 units gives a
					// speed of 1.25.
					float fDistance = 20 + CAS.RandomInVisual.Next(15);
					float fSpeed = fDistance / 24f;
					Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center + fDistance * v2Dir, enParticle, -v2Dir * fSpeed, (int)(fDistance / fSpeed), 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
				}
				int iLineInterval = 20;
				if (iZhamlaTransformEffectCounter % iLineInterval == 0)
				{
					float fRotation = MathHelper.PiOver4 * GetZhamlaLineEffectDirection();
					SortedAnimated xLine = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Center + new Vector2(0f, -5f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_TransformEffect_Line, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					xLine.xRenderComponent.fRotation = fRotation;
				}
			}
			if (iZhamlaTransformEffectStage == 2)
			{
				// Stage 2: a small or medium particle every 4 ticks, 20 to 64 units out with a
				// lifetime of about 22 ticks, and a line every 10 ticks.
				iZhamlaTransformEffectCounter++;
				Vector2 v2Center = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult).xTransform.v2Pos + new Vector2(0f, -11f);
				if (iZhamlaTransformEffectCounter % 4 == 0)
				{
					SortedAnimated.SortedAnimatedEffects enParticle = Utility.RandomizeAnEnumFromSelected<SortedAnimated.SortedAnimatedEffects>(CAS.RandomInVisual, new SortedAnimated.SortedAnimatedEffects[] { SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium, SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall });
					Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
					float fDistance = 20 + CAS.RandomInVisual.Next(45);
					float fSpeed = fDistance / 22f;
					Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center + fDistance * v2Dir, enParticle, -v2Dir * fSpeed, (int)(fDistance / fSpeed), 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
				}
				int iLineInterval = 10;
				if (iZhamlaTransformEffectCounter % iLineInterval == 0)
				{
					float fRotation = MathHelper.PiOver4 * GetZhamlaLineEffectDirection();
					SortedAnimated.SortedAnimatedEffects enLine = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_TransformEffect_Line;
					// After the pick, the bag holds between 7 and 0 entries. The counts 6, 3 and 0
					// are multiples of 3, so three lines in each round of eight use the big
					// variant.
					if (liZhamlaLineEffectDirections.Count % 3 == 0)
					{
						enLine = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_TransformEffect_LineBig;
					}
					SortedAnimated xLine = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Center + new Vector2(0f, -5f), enLine, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					xLine.xRenderComponent.fRotation = fRotation;
				}
				// Two black afterimages per 180-tick cycle, at counter values 60 and 80 (then 240
				// and 260, and so on). Each is handed to a FadeOutRenderComponent watcher.
				if (iZhamlaTransformEffectCounter % 180 == 60 || iZhamlaTransformEffectCounter % 180 == 80)
				{
					v2Center = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult).xTransform.v2Pos + new Vector2(-1f, -6f);
					SortedAnimated xGhost = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Center, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_TransformEffect_ZhamlaIdleBehind, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					xGhost.xRenderComponent.cColor = Color.Black;
					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xGhost.xRenderComponent, 10, xGhost, 0.2f, 0f), false);
				}
			}
			if (iZhamlaTransformEffectStage == 3)
			{
				// Stage 3 builds shake from iShakeStart = 39 (132 * 0.3, truncated) up to 28 over
				// the next 93 ticks. Counter 86 gives (47 / 93) * 28, which is 14. These checks
				// read the counter before the increment below.
				int iDuration = 132;
				int iShakeStart = (int)(iDuration * 0.3f);
				int iShakeLength = iDuration - iShakeStart;
				float fMaxShake = 28f;
				if (iZhamlaTransformEffectCounter > iShakeStart)
				{
					Program.game.xCamera.iCameraShake = (int)(fMaxShake * ((iZhamlaTransformEffectCounter - iShakeStart) / (float)iShakeLength));
				}
				// Over the first 80 ticks the darkness ramps from none up to 0.6 of the base
				// colour. Instruction 74 later fades it back out.
				if (iZhamlaTransformEffectCounter < 80)
				{
					Program.game.xLevelMaster.xCurrentLevel.cDark = new Color(6, 14, 32) * 0.6f * (iZhamlaTransformEffectCounter / 80f);
				}
				iZhamlaTransformEffectCounter++;
				Vector2 v2Center = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult).xTransform.v2Pos + new Vector2(0f, -14f);
				// A particle every 2 ticks from all three sizes, 20 to 74 units out, arriving
				// after about 20 ticks.
				if (iZhamlaTransformEffectCounter % 2 == 0)
				{
					SortedAnimated.SortedAnimatedEffects enParticle = Utility.RandomizeAnEnumFromSelected<SortedAnimated.SortedAnimatedEffects>(CAS.RandomInVisual, new SortedAnimated.SortedAnimatedEffects[] { SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleBig, SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium, SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall });
					Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
					float fDistance = 20 + CAS.RandomInVisual.Next(55);
					float fSpeed = fDistance / 20f;
					Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center + fDistance * v2Dir, enParticle, -v2Dir * fSpeed, (int)(fDistance / fSpeed), 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
				}
				// Lines come every 4 ticks, then every 3 once the counter passes 40.
				int iLineInterval = 4;
				if (iZhamlaTransformEffectCounter > 40)
				{
					iLineInterval = 3;
				}
				if (iZhamlaTransformEffectCounter % iLineInterval == 0)
				{
					float fRotation = MathHelper.PiOver4 * GetZhamlaLineEffectDirection();
					SortedAnimated.SortedAnimatedEffects enLine = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_TransformEffect_Line;
					// Big lines are used for even remaining counts (four in each round of eight),
					// and for every line after tick 60.
					if (liZhamlaLineEffectDirections.Count % 2 == 0 || iZhamlaTransformEffectCounter > 60)
					{
						enLine = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_TransformEffect_LineBig;
					}
					SortedAnimated xLine = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Center + new Vector2(0f, -5f), enLine, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					xLine.xRenderComponent.fRotation = fRotation;
				}
				// Afterimages at counter values 20 and 45 of each 120-tick cycle, faded the same
				// way as in stage 2.
				if (iZhamlaTransformEffectCounter % 120 == 20 || iZhamlaTransformEffectCounter % 120 == 45)
				{
					v2Center = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult).xTransform.v2Pos + new Vector2(-1f, -6f);
					SortedAnimated xGhost = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Center, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_TransformEffect_ZhamlaIdleBehind, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					xGhost.xRenderComponent.cColor = Color.Black;
					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xGhost.xRenderComponent, 10, xGhost, 0.2f, 0f), false);
				}
			}
			else if (iZhamlaTransformEffectStage == 4)
			{
				// Stage 4 holds the shake at 28 every tick until the stage changes; instruction 55
				// sets it back to 0.
				Program.game.xCamera.iCameraShake = 28;
			}

			// Only raises the pitch value. A target below the current value leaves it where it is.
			if (fCurrentPriestBeamCuePitch < fTargetPriestBeamCuePitch)
			{
				fCurrentPriestBeamCuePitch += 0.05f;
			}

			// Ticks 2 to 20 scale the dark colour from 0.6 down to 0. At tick 10 it is 0.6 * 0.5 =
			// 0.3 of the base colour, and at 20 the block stops with cDark fully clear.
			if (iZhamlaDarknessFades > 0 && iZhamlaDarknessFades < 20)
			{
				iZhamlaDarknessFades++;
				Program.game.xLevelMaster.xCurrentLevel.cDark = new Color(6, 14, 32) * 0.6f * (1f - iZhamlaDarknessFades / 20f);
			}

			//particles gathering before the blast
			if (iZhamlaPreBlastCounter > 0)
			{
				// Armed by instruction 77 and disarmed by instruction 60. A particle spawns every
				// third tick, on alternating sides by the parity of its index.
				iZhamlaPreBlastCounter++;
				int iInterval = 3;
				if (iZhamlaPreBlastCounter % iInterval == 0)
				{
					Enemy oZhamla = (Enemy)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01];
					int iParticle = iZhamlaPreBlastCounter / iInterval;
					// The particle's height is random, from 54 units above to 5 below
					// GuestOrSign01's position.
					Vector2 v2Start = oZhamla.xTransform.v2Pos + new Vector2(5f, -CAS.RandomInVisual.Next(60) + 5);
					Vector2 v2Dir = new Vector2(-1f, 0f);
					if (iParticle % 2 == 0)
					{
						v2Dir = new Vector2(1f, 0f);
					}
					// The vertical part of the direction is taken from the unit vector aimed at
					// the chest point (7, -30), measured from 20 units along the direction. The
					// direction is then normalised again, so particles drift toward the chest
					// while staying mostly horizontal.
					Vector2 v2ToChest = Utility.Normalize(oZhamla.xTransform.v2Pos + new Vector2(7f, -30f) - (v2Start + v2Dir * 20f));
					v2Dir.Y = v2ToChest.Y;
					v2Dir = Utility.Normalize(v2Dir);
					float fSpeed = 1f;
					// The start is pulled back 34 units against the direction. A particle heading
					// +X therefore starts left of v2Start and travels right toward the body over
					// 48 ticks.
					_Effect_MovingAnimated xParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Start - v2Dir * 34f, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaSealingPreBeamParticle, v2Dir * fSpeed, 48, 0, 0.98f, RenderMaster.SubRenderLayer.AboveSorted));
					xParticle.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.5f;
				}
			}

			//zhamla gets blasted by the seal
			if (iZhamlaBlastCounter > 0)
			{
				// Timeline built from iBeamAt: beam at 40, hit at 76, items at 132 to 148, end at
				// 194, and the player drop from tick 211.
				Enemy oZhamla = (Enemy)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01];
				int iBeamAt = 40;
				int iHitAt = iBeamAt + 36;
				int iFirstItemAt = iHitAt + 56;
				int iLastItemAt = iFirstItemAt + 16;
				int iEndAt = iLastItemAt + 46;

				// Before the beam, inward particles as in the pre-blast, but faster (speed 2, 28
				// ticks) and without the second normalisation. They come every other tick up to
				// tick 10, then every tick.
				if (iZhamlaBlastCounter < iBeamAt)
				{
					int iInterval = 2;
					if (iZhamlaBlastCounter > 10)
					{
						iInterval = 1;
					}
					if (iZhamlaBlastCounter % iInterval == 0)
					{
						int iParticle = iZhamlaBlastCounter / iInterval;
						Vector2 v2Start = oZhamla.xTransform.v2Pos + new Vector2(5f, -CAS.RandomInVisual.Next(60) + 5);
						Vector2 v2Dir = new Vector2(-1f, 0f);
						if (iParticle % 2 == 0)
						{
							v2Dir = new Vector2(1f, 0f);
						}
						Vector2 v2ToChest = Utility.Normalize(oZhamla.xTransform.v2Pos + new Vector2(7f, -30f) - (v2Start + v2Dir * 20f));
						v2Dir.Y = v2ToChest.Y;
						float fSpeed = 2f;
						Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Start - v2Dir * 34f, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaSealingPreBeamParticle, v2Dir * fSpeed, 28, 0, 0.95f, RenderMaster.SubRenderLayer.AboveSorted));
					}
				}
				// Ends the pickup carry, then stacks ten beam-top segments 46 pixels apart above
				// GuestOrSign01.
				if (iZhamlaBlastCounter == iBeamAt)
				{
					iZhamlaPickupPlayerCounter = 0;
					for (int i = 0; i < 10; i++)
					{
						SortedAnimated xBeam = Program.game._EffectMaster_AddEffect(new SortedAnimated(oZhamla.xTransform.v2Pos + new Vector2(0f, 0f), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaSealingBeamTop, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
						xBeam.xRenderComponent.fVirtualHeight = 1f;
						xBeam.xRenderComponent.v2OffsetRenderPos.Y = -46 * i + 4;
					}
				}
				// Destroys the dash fires stored right of x 320, switches GuestOrSign01 to
				// animation 115 with virtual height 2, and shakes the camera at 60.
				if (iZhamlaBlastCounter == iHitAt)
				{
					foreach (SortedAnimated xFire in lxRemoveWhenZhamlaGetsBlasted)
					{
						xFire.bToBeDestroyed = true;
					}
					oZhamla.xRenderComponent.SwitchAnimation(115);
					oZhamla.xRenderComponent.fVirtualHeight = 2f;
					Program.game.xCamera.SetShake(60);
				}
				// Five item silhouettes at ticks 132, 136, 140, 144 and 148. Item i uses animation
				// i and starts moving up at 10 - 2i units per tick (10, 8, 6, 4, 2), damped by
				// 0.91 each tick, with movement applied to the render offset.
				for (int iItem = 0; iItem < 5; iItem++)
				{
					if (iZhamlaBlastCounter == iFirstItemAt + 4 * iItem)
					{
						_Effect_MovingAnimated xItem = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(oZhamla.xTransform.v2Pos + new Vector2(3f, -23f), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaItemSilhouette, new Vector2(0f, -10f + 2f * iItem), 100000, 0, 0.91f, RenderMaster.SubRenderLayer.Unregistered));
						xItem.xRenderComponent.AsAnimated().SwitchAnimation((ushort)iItem);
						xItem.xRenderComponent.fVirtualHeight = 1000f;
						xItem.bMoveOffsetNotPosition = true;
						xItem.xRenderComponent.cColor = Color.Black;
						Program.game.xCamera.SetShake(30);
					}
				}
				// Between the hit and the end, the shake is raised back to 30 whenever it has
				// decayed below that.
				if (iZhamlaBlastCounter > iHitAt && iZhamlaBlastCounter < iEndAt && Program.game.xCamera.iCameraShake < 30)
				{
					Program.game.xCamera.SetShake(30);
				}
				// At tick 194, clears xCutsceneMaster.bBreak.
				if (iZhamlaBlastCounter == iEndAt)
				{
					Program.game.xCutsceneMaster.bBreak = false;
				}
				// The player falls by fFall per tick: iDropTime / 10 for the first 10 ticks, then
				// an extra (iDropTime - 10) / 3. At iDropTime 16 that is 1.6 + 2 = 3.6 units.
				int iDropStart = iEndAt + 16;
				if (iZhamlaBlastCounter > iDropStart)
				{
					float fAccelTime = 10f;
					int iDropTime = iZhamlaBlastCounter - iDropStart;
					float fFall = iDropTime / fAccelTime;
					if (iDropTime > fAccelTime)
					{
						fFall += (iDropTime - fAccelTime) / 3f;
					}
					PlayerEntity xPlayer = Program.game.xGameSessionData.xMainCharacter.xEntity;
					xPlayer.xRenderComponent.v2OffsetRenderPos.Y += fFall;
					// Landing snaps the render offset to 0, moves the X offset into the real
					// position, removes the shadow and sets the counter to -1. The increment below
					// turns that into 0, which stops the sequence.
					if (xPlayer.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
					{
						xPlayer.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
						xPlayer.xRenderComponent.v2OffsetRenderPos.Y = 0f;
						xPlayer.xTransform.v2Pos.X += xPlayer.xRenderComponent.v2OffsetRenderPos.X;
						xPlayer.xRenderComponent.v2OffsetRenderPos.X = 0f;
						iZhamlaBlastCounter = -1;
						xPlayerShadowRC.Unregister();
						Program.game.xSoundSystem.PlayCue("Jump_Land", xPlayerShadowRC.xTransform.v2Pos);
						xPlayer.xRenderComponent.SwitchAnimation(5014, Animation.CancelOptions.IgnoreIfPlaying);
					}
				}
				iZhamlaBlastCounter++;
			}

			//zhamla dashes and picks up the player
			if (iZhamlaPickupPlayerCounter > 0)
			{
				// Armed by instruction 59. From tick 5, GuestOrSign01 dashes right at a stepped
				// speed: 16 for ticks 5 to 7, 8 for 8 to 11, 4 for 12 to 17, 2 for 18 to 21 and 1
				// for 22 to 24, then it stops, 115 units in total.
				iZhamlaPickupPlayerCounter++;
				if (iZhamlaPickupPlayerCounter > 4)
				{
					int iDashSpeed = 0;
					Enemy oZhamla = (Enemy)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01];
					if (iZhamlaPickupPlayerCounter < 8)
					{
						iDashSpeed = 16;
					}
					else if (iZhamlaPickupPlayerCounter < 12)
					{
						iDashSpeed = 8;
					}
					else if (iZhamlaPickupPlayerCounter < 18)
					{
						iDashSpeed = 4;
					}
					else if (iZhamlaPickupPlayerCounter < 22)
					{
						iDashSpeed = 2;
					}
					else if (iZhamlaPickupPlayerCounter < 25)
					{
						iDashSpeed = 1;
					}
					// A red ghost image is left every third tick while the enemy is moving.
					if (iDashSpeed != 0 && iZhamlaPickupPlayerCounter % 3 == 0)
					{
						Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(oZhamla.xTransform.v2Pos, oZhamla.xRenderComponent, Color.Red, 0.03f, 0.4f, 0f));
					}
					if (iDashSpeed != 0)
					{
						oZhamla.xTransform.v2Pos += new Vector2(iDashSpeed, 0f);
						// iDashSpeed / 2 fires per tick (8, 4, 2, 1, then none at speed 1),
						// scattered up to 10 units around a point just behind the enemy. The
						// effect id alternates between 3363 and 3364 by the parity of the global
						// effect count.
						for (int i = 0; i < iDashSpeed / 2; i++)
						{
							SortedAnimated xFire = Program.game._EffectMaster_AddEffect(new SortedAnimated(oZhamla.xTransform.v2Pos + new Vector2(-3f, 5f) + (float)CAS.RandomInVisual.NextDouble() * 10f * Utility.RandomizeVector2Direction(CAS.RandomInVisual), (SortedAnimated.SortedAnimatedEffects)(Program.game.lxEffects.Count % 2 == 0 ? 3363 : 3364), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
							xFire.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(20);
							xFire.xRenderComponent.fScale = 0.7f + 0.6f * (float)CAS.RandomInVisual.NextDouble();
							xFire.xRenderComponent.AsAnimated().fPersistentTimeWarp = 0.8f + 0.4f * (float)CAS.RandomInVisual.NextDouble();
							// Only fires right of x 320 are stored for destruction at the blast
							// hit.
							if (xFire.xTransform.v2Pos.X > 320f)
							{
								lxRemoveWhenZhamlaGetsBlasted.Add(xFire);
							}
						}
					}
				}
				PlayerEntity xPlayer = Program.game.xGameSessionData.xMainCharacter.xEntity;
				// At tick 10 the player is grabbed. Burned ground, the shadow and rift state 5 all
				// start here.
				if (iZhamlaPickupPlayerCounter == 10)
				{
					Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone03/Outside/Courtyard/zhamladash_burnedground", new Vector2(226f, 14307f), new Vector2(0f, 0f), -10000f);
					// The burned ground is placed twice: at Y 14307, 4000 below the courtyard, and
					// in the courtyard itself, where it fades in over 90 ticks from the
					// below-sorted layer.
					StaticEnvironment xBurnedGround = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone03/Outside/Courtyard/zhamladash_burnedground", new Vector2(226f, 10307f), new Vector2(0f, 0f), 0f);
					Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xBurnedGround.xRenderComponent, 90, 1f, 0f, 0), true);
					xBurnedGround.xRenderComponent.Unregister();
					Program.game.xRenderMaster.RegisterBelowSorted(xBurnedGround.xRenderComponent);
					xPlayer.xRenderComponent.SwitchAnimation(2306, Animation.CancelOptions.RestartIfPlaying);
					xPlayer.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -26f);
					xPlayer.xTransform.v2Pos.X += 4f;
					xPlayer.xTransform.v2Pos.Y += 5f;
					xPlayer.xRenderComponent.fVirtualHeight = -6f;
					Program.game.xRenderMaster.RegisterShadowLayer(xPlayerShadowRC, 60);

					// Enters rift state 5 with a new distortion control and a full-screen haze
					// overlay, the same setup as instructions 44, 45 and 51.
					iRiftState = 5;
					iRiftCounter = 0;
					Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
					Program.game.xRenderMaster.xDistortions.fDistortGrade = 0f;
					Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
					Program.game.xRenderMaster.xDistortions.bEffectOn = true;

					OverlayRenderComponent rcOverlay = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
					Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(rcOverlay);
				}
				// At tick 11 the player is nudged 8 further right with a smaller lift, and the
				// "ostron" entity's sprite is offset by 2.
				if (iZhamlaPickupPlayerCounter == 11)
				{
					xPlayer.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -23f);
					xPlayer.xTransform.v2Pos.X += 8f;
					(Program.game.xLevelMaster.dsxNamedEntities["ostron"] as SortedAnimated).xRenderComponent.v2OffsetRenderPos.X = 2f;
				}
				// From tick 12, the player is pinned every tick 28 units right of and 5 below the
				// dashing enemy, lifted 26 in the render offset.
				if (iZhamlaPickupPlayerCounter >= 12)
				{
					Enemy oZhamla = (Enemy)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01];
					xPlayer.xTransform.v2Pos = oZhamla.xTransform.v2Pos + new Vector2(28f, 5f);
					xPlayer.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -26f);
				}
			}

			// Releases one stored courtyard fire per tick, oldest first, each with a 40-tick
			// scale-out.
			if (iBarrierDisappearCounter > 0)
			{
				iBarrierDisappearCounter++;
				if (lxFireToDisappearInCutscene.Count > 0)
				{
					Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(lxFireToDisappearInCutscene[0].xRenderComponent, 40, 1f, false, 0, null), false);
					lxFireToDisappearInCutscene.RemoveAt(0);
				}
			}

			if (iZhamlaDefeatedCounter > 0)
			{
				iZhamlaDefeatedCounter++;
				// Instruction 52 arms this at 1, so it fires at tick 60, unless the game-over
				// screen is showing. Every player then loses Burning (the overlay colour is
				// cleared first if it was present) and has combat collisions deactivated, and the
				// after-fight cutscene loads.
				if (iZhamlaDefeatedCounter == 60 && Program.game.xStateMaster.enPlayingState != StateMaster.GameplayStates.GameOverScreen)
				{
					foreach (PlayerView pvOwner in Program.game.dixPlayers.Values)
					{
						if (pvOwner.xEntity.xBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Burning))
						{
							pvOwner.xEntity.xRenderComponent.cOverlayColor = Color.White * 0f;
						}
						pvOwner.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Burning);
						pvOwner.xEntity.xBaseStats.deniStatusChangeDuration.Remove(BaseStats.StatusEffectSource.Burning);
						pvOwner.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
					}
					Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_AfterZhamlaFight);
				}
			}

			//time rift distortions
			if (iRiftState == 3)
			{
				// State 3 only decays the grade, by 0.93 per tick, and snaps it to 0 below 0.001;
				// 0.04 gets there after about 51 ticks. iRiftCounter is not advanced in this
				// state.
				if (Program.game.xRenderMaster.xDistortions != null)
				{
					if (fDistortGrade > 0f)
					{
						fDistortGrade *= 0.93f;
						if (fDistortGrade < 0.001f)
						{
							fDistortGrade = 0f;
						}
					}
					Program.game.xRenderMaster.xDistortions.fDistortGrade = fDistortGrade;
				}
			}
			else if (iRiftState == -1)
			{
				// State -1 is entered by instruction 46 at 0.08 and decays by 0.9 per tick,
				// reaching 0 after about 42 ticks. Its counter is not advanced either.
				if (fDistortGrade > 0f)
				{
					fDistortGrade *= 0.9f;
					if (fDistortGrade < 0.001f)
					{
						fDistortGrade = 0f;
					}
				}
				Program.game.xRenderMaster.xDistortions.fDistortGrade = fDistortGrade;
			}
			else if (iRiftState > 0 && Program.game.xRenderMaster.xDistortions != null)
			{
				// States 1, 2, 4 and 5 run only while a distortion control exists, and only they
				// advance iRiftCounter.
				iRiftCounter++;
				if (iRiftState == 1)
				{
					// A 50-tick swell of 0.02 + counter / 50 * 0.05; tick 25 gives 0.045. At tick
					// 50 the control is dropped and the state returns to 0.
					if (iRiftCounter == 50)
					{
						iRiftState = 0;
						fDistortGrade = 0f;
						Program.game.xRenderMaster.xDistortions = null;
					}
					else
					{
						fDistortGrade = 0.02f + iRiftCounter / 50f * 0.05f;
						Program.game.xRenderMaster.xDistortions.fDistortGrade = fDistortGrade;
					}
				}
				else if (iRiftState == 2)
				{
					// Between pulses the grade decays by 0.9 per tick. Pulses land at phases 10,
					// 40, 130 and 150 of each 400-tick cycle.
					if (fDistortGrade > 0f)
					{
						fDistortGrade *= 0.9f;
						if (fDistortGrade < 0.001f)
						{
							fDistortGrade = 0f;
						}
					}
					int iPhase = iRiftCounter % 400;
					if (iPhase == 10 || iPhase == 40 || iPhase == 130 || iPhase == 150)
					{
						// The base of 0.02 fades linearly to 0 between counter 200 and 400 and
						// then stays at 0, leaving only the random part of up to 0.02.
						float fBaseGrade = 0.02f;
						if (iRiftCounter > 200)
						{
							float fFade = (iRiftCounter - 200) / 200f;
							if (fFade > 1f)
							{
								fFade = 1f;
							}
							fBaseGrade *= 1f - fFade;
						}
						fDistortGrade = (float)CAS.RandomInVisual.NextDouble() * 0.02f + fBaseGrade;
						Program.game.xRenderMaster.xDistortions.fDistortionOffset = (float)CAS.RandomInVisual.NextDouble();
						// Grades under 0.035 play the subtle rip cue. With the full 0.02 base,
						// that happens when the random part is below 0.015, about three pulses in
						// four.
						if (fDistortGrade < 0.035f)
						{
							Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip_Subtle");
						}
						else
						{
							Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip");
						}
					}
					Program.game.xRenderMaster.xDistortions.fDistortGrade = fDistortGrade;
				}
				else if (iRiftState == 4)
				{
					if (fDistortGrade > 0f)
					{
						fDistortGrade *= 0.9f;
						if (fDistortGrade < 0.001f)
						{
							fDistortGrade = 0f;
						}
					}
					// A single burst: pulses at phases 10, 40, 80 and 120 with bases 0.0025, 0.01,
					// 0.02 and 0.03 (0.02 * phase / 80), so the rips build up. At phase 150 the
					// control is dropped and the state returns to 0.
					int iPhase = iRiftCounter % 600;
					if (iPhase == 10 || iPhase == 40 || iPhase == 80 || iPhase == 120)
					{
						float fBaseGrade = 0.02f;
						fBaseGrade *= iPhase / 80f;
						fDistortGrade = (float)CAS.RandomInVisual.NextDouble() * 0.02f + fBaseGrade;
						Program.game.xRenderMaster.xDistortions.fDistortionOffset = (float)CAS.RandomInVisual.NextDouble();
						if (fDistortGrade < 0.035f)
						{
							Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip_Subtle");
						}
						else
						{
							Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip");
						}
					}
					Program.game.xRenderMaster.xDistortions.fDistortGrade = fDistortGrade;
					if (iPhase == 150)
					{
						Program.game.xRenderMaster.xDistortions = null;
						iRiftState = 0;
					}
				}
				else if (iRiftState == 5)
				{
					if (fDistortGrade > 0f)
					{
						fDistortGrade *= 0.9f;
						if (fDistortGrade < 0.001f)
						{
							fDistortGrade = 0f;
						}
					}
					// Like state 2, but with a 200-tick cycle.
					int iPhase = iRiftCounter % 200;
					if (iPhase == 10 || iPhase == 40 || iPhase == 130 || iPhase == 150)
					{
						float fBaseGrade = 0.02f;
						if (iRiftCounter > 0)
						{
							// Traced through: counter 10 gives fFade -0.95 and a base of 0.039,
							// counter 200 gives 0.02, and from 400 on the base is 0.
							float fFade = (iRiftCounter - 200) / 200f;
							if (fFade > 1f)
							{
								fFade = 1f;
							}
							fBaseGrade *= 1f - fFade;
						}
						fDistortGrade = (float)CAS.RandomInVisual.NextDouble() * 0.02f + fBaseGrade;
						Program.game.xRenderMaster.xDistortions.fDistortionOffset = (float)CAS.RandomInVisual.NextDouble();
						if (fDistortGrade < 0.035f)
						{
							Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip_Subtle");
						}
						else
						{
							Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip");
						}
					}
					Program.game.xRenderMaster.xDistortions.fDistortGrade = fDistortGrade;
				}
			}

			// Counts up without a limit. RenderBottomLine clamps its effect at 20.
			if (iBarrierAppearCounter > 0)
			{
				iBarrierAppearCounter++;
			}

			//players fade out of the past
			if (iPlayerDisappearCounter > 0)
			{
				// Five waves at ticks 17, 40, 85, 110 and 150. Each wave hits player slot i after
				// a delay of 0, 3, 7 or 12 ticks; slot 2 is hit in the third wave at 85 + 7 = 92.
				// The sequence disarms at tick 300.
				iPlayerDisappearCounter++;
				int[] aiWaveStarts = new int[] { 17, 40, 85, 110, 150 };
				float[] afWaveScales = new float[] { 1f, 1f, 1.25f, 1f, 1.25f };
				int[] aiPlayerDelays = new int[] { 0, 3, 7, 12 };
				for (int iWave = 0; iWave < aiWaveStarts.Length; iWave++)
				{
					for (int iPlayer = 0; iPlayer < aiPlayerDelays.Length; iPlayer++)
					{
						// Slots above 0 are skipped when fewer distorts exist than that slot
						// number.
						if (iPlayerDisappearCounter != aiWaveStarts[iWave] + aiPlayerDelays[iPlayer] || (iPlayer > 0 && lxPlayerDistorts.Count <= iPlayer))
						{
							continue;
						}
						// The hit body runs four times, so a 1.25 wave multiplies fBaseDistort by
						// 1.25^4, about 2.44. The last wave also adds 10-tick fade-out watchers.
						for (int iRepeat = 0; iRepeat < 4; iRepeat++)
						{
							lxPlayerDistorts[iPlayer].iNextDistortAt = 1;
							lxPlayerDistorts[iPlayer].fBaseDistort *= afWaveScales[iWave];
							if (iWave == aiWaveStarts.Length - 1)
							{
								Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(lxPlayerDistorts[iPlayer], 10, 1f, 0f), true);
							}
						}
					}
				}
				if (iPlayerDisappearCounter == 300)
				{
					iPlayerDisappearCounter = 0;
				}
			}

			//players fade back in
			if (iPlayerAppearCounter > 0)
			{
				// Armed by instruction 48. Each slot is visited twice with a restart and a 0.7
				// scale: slot 0 at 17 and 45, slot 1 at 20 and 40, slot 2 at 22 and 50, slot 3 at
				// 26 and 54. The first visit jitters the copy and fades it over 4 ticks; the
				// second restores full alpha on its spot.
				iPlayerAppearCounter++;
				if (iPlayerAppearCounter == 17)
				{
					// Slot 0 works by relative moves only. It starts at (-5, -5) from instruction
					// 48, moves by (8, 7) to (3, 2), then by (-3, -2) back onto its spot.
					lxPlayerDistorts[0].iNextDistortAt = 1;
					lxPlayerDistorts[0].fBaseDistort *= 0.7f;
					lxPlayerDistorts[0].xTransform.v2Pos += new Vector2(8f, 7f);
					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(lxPlayerDistorts[0], 4, 1f, 0f), true);
				}
				if (iPlayerAppearCounter == 45)
				{
					lxPlayerDistorts[0].iNextDistortAt = 1;
					lxPlayerDistorts[0].fBaseDistort *= 0.7f;
					lxPlayerDistorts[0].fAlpha = 1f;
					lxPlayerDistorts[0].xTransform.v2Pos += new Vector2(-3f, -2f);
				}
				if (lxPlayerDistorts.Count > 1)
				{
					if (iPlayerAppearCounter == 20)
					{
						lxPlayerDistorts[1].iNextDistortAt = 1;
						lxPlayerDistorts[1].fBaseDistort *= 0.7f;
						lxPlayerDistorts[1].xTransform.v2Pos = lv2PlayerAppearPositions[1] + new Vector2(-3f, 7f);
						Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(lxPlayerDistorts[1], 4, 1f, 0f), true);
					}
					if (iPlayerAppearCounter == 40)
					{
						lxPlayerDistorts[1].iNextDistortAt = 1;
						lxPlayerDistorts[1].fBaseDistort *= 0.7f;
						lxPlayerDistorts[1].fAlpha = 1f;
						lxPlayerDistorts[1].xTransform.v2Pos = lv2PlayerAppearPositions[1];
					}
				}
				if (lxPlayerDistorts.Count > 2)
				{
					if (iPlayerAppearCounter == 22)
					{
						lxPlayerDistorts[2].iNextDistortAt = 1;
						lxPlayerDistorts[2].fBaseDistort *= 0.7f;
						lxPlayerDistorts[2].xTransform.v2Pos = lv2PlayerAppearPositions[2] + new Vector2(3f, -7f);
						Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(lxPlayerDistorts[2], 4, 1f, 0f), true);
					}
					if (iPlayerAppearCounter == 50)
					{
						lxPlayerDistorts[2].iNextDistortAt = 1;
						lxPlayerDistorts[2].fBaseDistort *= 0.7f;
						lxPlayerDistorts[2].fAlpha = 1f;
						lxPlayerDistorts[2].xTransform.v2Pos = lv2PlayerAppearPositions[2];
					}
				}
				if (lxPlayerDistorts.Count > 3)
				{
					if (iPlayerAppearCounter == 26)
					{
						lxPlayerDistorts[3].iNextDistortAt = 1;
						lxPlayerDistorts[3].fBaseDistort *= 0.7f;
						lxPlayerDistorts[3].xTransform.v2Pos = lv2PlayerAppearPositions[3] + new Vector2(7f, 4f);
						Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(lxPlayerDistorts[3], 4, 1f, 0f), true);
					}
					if (iPlayerAppearCounter == 54)
					{
						lxPlayerDistorts[3].iNextDistortAt = 1;
						lxPlayerDistorts[3].fBaseDistort *= 0.7f;
						lxPlayerDistorts[3].fAlpha = 1f;
						lxPlayerDistorts[3].xTransform.v2Pos = lv2PlayerAppearPositions[3];
					}
				}
				// At tick 80 every copy is unregistered, and each player entity is placed at the
				// arrival spot indexed by its server player number.
				if (iPlayerAppearCounter == 80)
				{
					foreach (RenderComponent rcDistort in lxPlayerDistorts)
					{
						rcDistort.Unregister();
					}
					foreach (PlayerView pvOwner in Program.game.dixPlayers.Values)
					{
						pvOwner.xEntity.xTransform.SetBoth(lv2PlayerAppearPositions[pvOwner.xEntity.byPlayerNumberOnServer]);
					}
					iPlayerAppearCounter = 0;
				}
			}

			// Darkness tints orange at 0.28 * counter / 60 and reaches full strength at 60, where
			// the counter stops. At tick 20 the burned background starts a 300-tick fade-in. At 59
			// the floating pieces start 300-tick fade-outs and lose their shader effect.
			if (iInfernoCounter > 0)
			{
				float fInfernoProgress = iInfernoCounter / 60f;
				Program.game.xLevelMaster.xCurrentLevel.cDark = new Color(249, 117, 28) * 0.28f * fInfernoProgress;
				if (iInfernoCounter == 20)
				{
					Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xBurnedBkg.xRenderComponent, 300, 1f, 0f, 0), true);
				}
				if (iInfernoCounter == 59)
				{
					foreach (FloatingPiece fpiece in lxFloatingPieces)
					{
						Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(fpiece.rcFlotingPart, 300, 1f, 0f), true);
						Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(fpiece.rcShadowPart, 300, 1f, 0f), true);
						fpiece.rcFlotingPart.ClearEffect();
					}
				}
				if (iInfernoCounter < 60)
				{
					iInfernoCounter++;
				}
			}

			//fire spreading over the courtyard
			if (iFireStarter > 0)
			{
				// The generator is created once and then reused, so a later sweep continues its
				// number sequence.
				if (ranFireStarter == null)
				{
					ranFireStarter = new Random(11);
				}
				// Each tick runs two half-steps. fSweepProgress starts at (iFireStarter - 1) / 30
				// and gains 1/60 after each half-step, so tick 1 covers 0 and 1/60, and tick 30
				// covers 29/30 and 59/60.
				float fSweepProgress = (iFireStarter - 1) / 30f;
				Vector2 v2MaskTopLeft = new Vector2(45f, 10256f);
				Vector2 v2FireOrigin = new Vector2(321f, 10378f);
				Rectangle recCutsceneFireArea = new Rectangle(203, 10253, 239, 38);
				for (int iSweep = 0; iSweep < 2; iSweep++)
				{
					// Rays are 40 steps of 7 units (300 / 40 in integer division), reaching 273
					// units from v2FireOrigin. Each step tests the two mirrored angles +fAngle and
					// -fAngle, where fAngle goes from 0 to π over the sweep.
					int iSteps = 40;
					int iStepLength = 300 / iSteps;
					for (int iStep = 0; iStep < iSteps; iStep++)
					{
						float fAngle = fSweepProgress * MathHelper.Pi;
						foreach (float fSideAngle in new float[] { fAngle, -fAngle })
						{
							Vector2 v2MaskPos = v2FireOrigin + Utility.RadiansToVector2(fSideAngle - MathHelper.PiOver2) * iStep * iStepLength - v2MaskTopLeft;
							int iX = (int)v2MaskPos.X;
							int iY = (int)v2MaskPos.Y;
							// The mask is read as a row-major grid 564 pixels wide, relative to
							// v2MaskTopLeft. Mask point (10, 2) is index 10 + 2 * 564 = 1138. A
							// fire spawns only where the index is within the array and the red
							// channel is above 100.
							int iMaskIndex = iX + iY * 564;
							if (iMaskIndex >= 0 && acolFireAllowed.Length > iMaskIndex && acolFireAllowed[iMaskIndex].R > 100)
							{
								// Size comes from the global effect count mod 10: 0 and 1 give
								// small, 2 to 5 medium, 6 to 9 big.
								int iSizeRoll = Program.game.lxEffects.Count % 10;
								SortedAnimated.SortedAnimatedEffects enFire = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaFireBig;
								if (iSizeRoll < 2)
								{
									enFire = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaFireSmall;
								}
								else if (iSizeRoll < 6)
								{
									enFire = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaFireMedium;
								}
								// Fires sit 7 units below the mask point, with a jitter of up to 3
								// units each way from the seeded generator.
								Vector2 v2FirePos = v2MaskTopLeft + new Vector2(0f, 7f) + new Vector2(iX, iY) + new Vector2(-3 + ranFireStarter.Next(7), -3 + ranFireStarter.Next(7));
								SortedAnimated xFire = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2FirePos, enFire, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
								xFire.xRenderComponent.AsAnimated().fPassedTicks = ranFireStarter.Next(20);
								xFire.xRenderComponent.AsAnimated().fPersistentTimeWarp = 0.8f + 0.4f * (float)ranFireStarter.NextDouble();
								// Fires inside this rectangle are stored for the scale-out that
								// runs while the barrier disappears.
								if (recCutsceneFireArea.Contains(Utility.Vector2ToPoint(v2FirePos)))
								{
									lxFireToDisappearInCutscene.Add(xFire);
								}
							}
						}
					}
					fSweepProgress += 1f / 60f;
				}
				iFireStarter++;
				// The check runs after iFireStarter is incremented and both half-steps are added.
				// In exact arithmetic the value reaches 1 after tick 30, which ends the sweep and
				// arms iRandomSmokeFromStuffCounter.
				if (fSweepProgress >= 1f)
				{
					iFireStarter = 0;
					iRandomSmokeFromStuffCounter = 1;
				}
			}

			if (iRandomSmokeFromStuffCounter > 0)
			{
				iRandomSmokeFromStuffCounter++;
			}

			// The ripple ends after tick 60, when the counter is cleared and rcDelegate is taken
			// out of rendering.
			if (iRippleCounter > 0)
			{
				iRippleCounter++;
				if (iRippleCounter > 60)
				{
					iRippleCounter = 0;
					rcDelegate.Unregister();
				}
			}
		}

		/// <summary>
		/// Dispatches numbered instructions; afParams is read only by 58, 61, 63, 67 and 71. Most
		/// branches arm a counter or set a state for Update. The rest spawn one-off effect bursts
		/// or change level, sound and render settings on the spot.
		/// </summary>
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			// Instruction 0: a shake plus three star particles at speed 4 from each collector. X
			// is forced negative for those from TaiMing_CollectorASaya and positive for those from
			// TaiMing_CollectorCKrono, so the two sprays fly apart.
			if (byInstructionID == 0)
			{
				Program.game.xCamera.SetShake(25);

				IEntity oCollectorA = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_CollectorASaya);
				for (int i = 0; i < 3; i++)
				{
					Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f;
					if (v2Dir.X > 0f) { v2Dir.X *= -1f; }
					IEffect o = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(oCollectorA.xTransform.v2Pos + new Vector2(2f, -10f), SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleB, v2Dir, 30, 5, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
					o.xRenderComponent.fVirtualHeight = 100f;
				}
				IEntity oCollectorC = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_CollectorCKrono);
				for (int i = 0; i < 3; i++)
				{
					Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f;
					if (v2Dir.X < 0f) { v2Dir.X *= -1f; }
					IEffect o = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(oCollectorC.xTransform.v2Pos + new Vector2(-2f, -10f), SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleB, v2Dir, 30, 5, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
					o.xRenderComponent.fVirtualHeight = 100f;
				}
			}
			else if (byInstructionID == 1)
			{
				// Instruction 1: two star particles per collector, each in a random direction at
				// unit speed.
				IEntity oCollectorA = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_CollectorASaya);
				for (int i = 0; i < 2; i++)
				{
					IEffect o = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(oCollectorA.xTransform.v2Pos + new Vector2(0f, -10f), SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleA, Utility.RandomizeVector2Direction(CAS.RandomInVisual), 30, 5, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
					o.xRenderComponent.fVirtualHeight = 100f;
				}
				IEntity oCollectorC = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_CollectorCKrono);
				for (int i = 0; i < 2; i++)
				{
					IEffect o = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(oCollectorC.xTransform.v2Pos + new Vector2(0f, -10f), SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleA, Utility.RandomizeVector2Direction(CAS.RandomInVisual), 30, 5, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
					o.xRenderComponent.fVirtualHeight = 100f;
				}
			}
			else if (byInstructionID == 2)
			{
				bStartedPlayingZhamlaBattleThemeNaturally = true;
			}
			else if (byInstructionID == 40)
			{
				// Instruction 40, barrier hit: plays the hit cue, picks a hit spot, spawns a flash
				// and three orb particles there, starts a new ripple snapshot, and adds a crack if
				// fewer than four exist.
				Program.game.xSoundSystem.PlayInterfaceCue("PreBattle_BarrierHit");

				v2RipplePosition = new Vector2(335f, 10244f);

				v2RipplePosition = Utility.RandomizePositionInsideRectangle(new Rectangle(308, 10235, 28, 20), CAS.RandomInVisual);
				// For crack counts 0 to 4, a fixed spot replaces the random pick from the small
				// rectangle above.
				if (lxShieldCracks.Count == 0)
				{
					v2RipplePosition = new Vector2(302, 10251);
				}
				else if (lxShieldCracks.Count == 1)
				{
					v2RipplePosition = new Vector2(329, 10252);
				}
				else if (lxShieldCracks.Count == 2)
				{
					v2RipplePosition = new Vector2(317, 10247);
				}
				else if (lxShieldCracks.Count == 3)
				{
					v2RipplePosition = new Vector2(336, 10242);
				}
				else if (lxShieldCracks.Count == 4)
				{
					v2RipplePosition = new Vector2(321, 10254);
				}

				SortedAnimated o = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2RipplePosition, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang2, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
				o.xRenderComponent.fScale = 1f;
				o.xRenderComponent.fAlpha = 0.8f;
				o.xRenderComponent.cColor = Color.Azure;

				for (int i = 0; i < 3; i++)
				{
					_Effect_MovingAnimated p = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2RipplePosition, SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (1f + (float)CAS.RandomInVisual.NextDouble()), 30, 5, 0.98f, RenderMaster.SubRenderLayer.AboveSorted));
				}

				// A fresh delegate is registered on each hit. The prerender queue entry makes
				// PreRenderParty take the snapshot before RenderRipple draws.
				rcDelegate = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(RenderRipple), new DelegateRenderComponent.PreRenderDelegate(PreRenderParty));
				Program.game.xRenderMaster.RegisterSortedRenderComponent(rcDelegate);

				iRippleCounter = 1;
				rcDelegate.xTransform = new TransformComponent(new Vector2(321f, 255f) + new Vector2(0f, 10000f));
				// Disposes the previous target before replacing it, so each hit holds only one
				// 640x360 target.
				if (rt2dSourceForRipple != null)
				{
					rt2dSourceForRipple.Dispose();
				}
				rt2dSourceForRipple = new RenderTarget2D(Program.game.GraphicsDevice, 640, 360);
				Program.game.xRenderMaster.AddToPrerenderQueue(rcDelegate);

				// Crack variants cycle through three ids starting at 3347, chosen by count. Once
				// four cracks exist, the method returns here, and later hits only ripple.
				int iIndex = lxShieldCracks.Count % 3;
				SortedAnimated.SortedAnimatedEffects enAnimation = (SortedAnimated.SortedAnimatedEffects)(3347 + iIndex);
				if (lxShieldCracks.Count >= 4)
				{
					return;
				}
				SortedAnimated x = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2RipplePosition, enAnimation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				// Sets the virtual height to 10267 minus the crack's Y, so a crack at Y 10251 gets
				// 16.
				x.xRenderComponent.fVirtualHeight = 10267f - x.xTransform.v2Pos.Y;
				lxShieldCracks.Add(x);
			}
			else if (byInstructionID == 41)
			{
				// Instruction 41: reads the mask pixels, which also switches RenderBottomLine to
				// fire scaling. It then raises iFireStarter from 0 to 1 to start the sweep, and
				// calls GoInferno.
				Texture2D txHolder = Program.game.Content.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone03/Outside/firestarter");
				acolFireAllowed = new Color[txHolder.Width * txHolder.Height];
				txHolder.GetData(acolFireAllowed);
				iFireStarter++;
				GoInferno();
			}
			else if (byInstructionID == 42)
			{
				// Instruction 42 starts the barrier rise that RenderBottomLine draws over 20
				// ticks.
				iBarrierAppearCounter = 1;
			}
			else if (byInstructionID == 43)
			{
				// Instruction 43: replaces any old copies with one StaticDistortRC per player.
				// Each copy is built from the player's current rendered frame at the player's spot
				// and kept updated by a watcher. The real player entity is then moved 538 units
				// down.
				for (int i = 0; i < lxPlayerDistorts.Count; i++)
				{
					lxPlayerDistorts[i].Unregister();
				}
				lxPlayerDistorts.Clear();

				iPlayerDisappearCounter = 1;
				foreach (PlayerView pvOwner in Program.game.dixPlayers.Values)
				{
					StaticDistortRC dRC = new StaticDistortRC(pvOwner.xEntity.xRenderComponent.rt2dCurrentFrameFinal, new TransformComponent(pvOwner.xEntity.xTransform.v2Pos));
					Program.game.xRenderMaster.RegisterSortedRenderComponent(dRC);
					dRC.fBaseDistort *= 0.5f;
					dRC.iNextDistortAt = 1;
					dRC.sDistortionMap = "distortiontest5";
					Program.game._EntityMaster_AddWatcher(new UpdateRenderComponent(dRC), true);
					lxPlayerDistorts.Add(dRC);

					pvOwner.xEntity.xTransform.v2Pos += new Vector2(0f, 538f);
				}
			}
			else if (byInstructionID == 44)
			{
				// Instruction 44: rift state 1 with a fresh distortion control, a full-screen haze
				// overlay and the time-warp cue.
				iRiftState = 1;
				iRiftCounter = 0;
				Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
				Program.game.xRenderMaster.xDistortions.fDistortGrade = 0f;
				Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
				Program.game.xRenderMaster.xDistortions.bEffectOn = true;

				OverlayRenderComponent rcOverlay = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
				Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(rcOverlay);

				Program.game.xSoundSystem.PlayInterfaceCue("TimeWarpEffect_Standard");
			}
			else if (byInstructionID == 45)
			{
				// Instruction 45: rift state 2, set up the same way but without a cue.
				iRiftState = 2;
				iRiftCounter = 0;
				Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
				Program.game.xRenderMaster.xDistortions.fDistortGrade = 0f;
				Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
				Program.game.xRenderMaster.xDistortions.bEffectOn = true;

				OverlayRenderComponent rcOverlay = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
				Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(rcOverlay);
			}
			else if (byInstructionID == 46)
			{
				// Instruction 46: rift state -1, starting at a grade of 0.08 with a shake of 60
				// and the rip cue. Update only decays it from there.
				iRiftState = -1;
				iRiftCounter = 1;
				Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
				fDistortGrade = 0.08f;
				Program.game.xRenderMaster.xDistortions.fDistortGrade = fDistortGrade;
				Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
				Program.game.xRenderMaster.xDistortions.bEffectOn = true;

				OverlayRenderComponent rcOverlay = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
				Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(rcOverlay);

				Program.game.xCamera.SetShake(60);
				Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip");
			}
			else if (byInstructionID == 47)
			{
				// Instruction 47: a chat bubble lasting 120 that follows TaiMing_ZhamlaAdult's
				// transform.
				Watchers.ArbitraryChatBubble chatBubbleWatcher = new Watchers.ArbitraryChatBubble(Vector2.Zero, "ZhamlaYellsNo01", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
				chatBubbleWatcher.xAttachToThis = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult).xTransform;
				Program.game._EntityMaster_AddWatcher(chatBubbleWatcher, true);
			}
			else if (byInstructionID == 48)
			{
				// Instruction 48: one arrival copy per present player at a fixed spot, looked up
				// by player numbers 0 to 3. Missing players are skipped, so the list holds only
				// present players, in player-number order.
				for (int i = 0; i < lxPlayerDistorts.Count; i++)
				{
					lxPlayerDistorts[i].Unregister();
				}
				lxPlayerDistorts.Clear();

				iPlayerAppearCounter = 1;
				Vector2 v2Excess = new Vector2(0f, 10000f);
				lv2PlayerAppearPositions.Add(new Vector2(322f, 350f) + v2Excess);
				lv2PlayerAppearPositions.Add(new Vector2(279f, 365f) + v2Excess);
				lv2PlayerAppearPositions.Add(new Vector2(359f, 360f) + v2Excess);
				lv2PlayerAppearPositions.Add(new Vector2(364f, 388f) + v2Excess);
				for (int byExtraPlayer = 0; byExtraPlayer < 4; byExtraPlayer++)
				{
					PlayerView pvOwner = Program.game._Player_GetPlayerViewByNumber((byte)byExtraPlayer, true);
					if (pvOwner == null)
					{
						continue;
					}
					Vector2 v2TruePos = lv2PlayerAppearPositions[byExtraPlayer];
					StaticDistortRC dRC = new StaticDistortRC(pvOwner.xEntity.xRenderComponent.rt2dCurrentFrameFinal, new TransformComponent(v2TruePos));
					Program.game.xRenderMaster.RegisterSortedRenderComponent(dRC);
					// Starts at triple strength with an immediate 4-tick fade-out. The second
					// visit in Update brings alpha back to 1.
					dRC.fBaseDistort *= 3f;
					dRC.iNextDistortAt = 1;
					dRC.sDistortionMap = "distortiontest5";
					Program.game._EntityMaster_AddWatcher(new UpdateRenderComponent(dRC), true);
					lxPlayerDistorts.Add(dRC);
					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(dRC, 4, 1f, 0), true);

					if(byExtraPlayer == 0)
					{
						dRC.xTransform.v2Pos += new Vector2(-5f, -5f);
					}
					else
					{
						dRC.xTransform.v2Pos += new Vector2(-4 + CAS.RandomInVisual.Next(8), -4 + CAS.RandomInVisual.Next(8));
					}

				}
			}
			else if (byInstructionID == 49)
			{
				// Instruction 49: GuestOrSign01 takes TaiMing_ZhamlaAdult's position, and the NPC
				// is moved away to (10000, 100).
				Enemy oGuestOrSign = CAS.GetNamedEntity(NPCCodex.NPCTypes.GuestOrSign01) as Enemy;
				oGuestOrSign.xTransform.SetBoth(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult).xTransform.v2Pos + new Vector2(0f, 0f));
				CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult).xTransform.SetBoth(new Vector2(10000f, 100f));
				oGuestOrSign.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
			}
			else if (byInstructionID == 50)
			{
				// Instruction 50, battle start: the boss enters battle and its behaviour turns on,
				// entry point 3 is set, a BossFlyingZone collider is registered over the top band,
				// and the game-over tips and the crack fade-outs are set up.
				Enemy oZhamla = CAS.GetNamedEntity(NPCCodex.NPCTypes.GuestOrSign01) as Enemy;
				(oZhamla as Boss).EnterBattle();
				oZhamla.xBehaviour.bActive = true;
				Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint = 3;

				BoxCollider oDeadZone = new BoxCollider(28, 10170, 605, 96);
				oDeadZone.hsSpecialLayers = new HashSet<Collider.SpecialLayer>() { Collider.SpecialLayer.BossFlyingZone };
				Program.game.xCollisionMaster.RegisterStaticCollider(oDeadZone);

				// The first defend hint is preferred until it appears in lsPreferredTipsSeen;
				// after that the second one is used.
				Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
				if (!Program.game.xStateMaster.xGameOverControl.lsPreferredTipsSeen.Contains("GameOverHintBZhamla_Defend01"))
				{
					Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBZhamla_Defend01");
				}
				else
				{
					Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBZhamla_Defend02");
				}

				foreach (SortedAnimated x in lxShieldCracks)
				{
					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(x.xRenderComponent, 300, 1f, 0f), true);
				}
				lxShieldCracks.Clear();

				// Only a non-client creates the gas cloud. It is taken off the network, given a
				// very long lifetime, and its player attack colliders are replaced by eight boxes
				// around the arena: top, bottom, left, right and four rotated corners.
				if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
				{
					SoG._EnemySpells_GasCloud spell = (SoG._EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.GasCloud, this, Vector2.Zero, false, 1000000f);
					// Cloud speed is 25 plus 10 per difficulty step, so difficulty 2 gives 45.
					int iCloudSpeed = 25 + CAS.DifficultySetting * 10;
					spell.DisableNetwork();
					spell.iDestroyAt = 10000000;
					spell.xAttackPhasePlayer.UnregisterCurrent();
					spell.xAttackPhasePlayer.lxCurrentColliders.Clear();

					BoxCollider bcTop = new BoxCollider(45, 10257, 578, 20);
					bcTop.xOwnerObject = spell;
					bcTop.xAttackPhase = spell.xAttackPhasePlayer;
					spell.xAttackPhasePlayer.lxCurrentColliders.Add(bcTop);

					BoxCollider bcBottom = new BoxCollider(30, 10498, 610, 144);
					bcBottom.xOwnerObject = spell;
					bcBottom.xAttackPhase = spell.xAttackPhasePlayer;
					spell.xAttackPhasePlayer.lxCurrentColliders.Add(bcBottom);

					BoxCollider bcLeft = new BoxCollider(43, 10256, 61, 293);
					bcLeft.xOwnerObject = spell;
					bcLeft.xAttackPhase = spell.xAttackPhasePlayer;
					spell.xAttackPhasePlayer.lxCurrentColliders.Add(bcLeft);

					BoxCollider bcRight = new BoxCollider(532, 10256, 61, 293);
					bcRight.xOwnerObject = spell;
					bcRight.xAttackPhase = spell.xAttackPhasePlayer;
					spell.xAttackPhasePlayer.lxCurrentColliders.Add(bcRight);

					BoxCollider bcTLCorner = new BoxCollider(new Rectangle(44, 10253, 112, 72), MathHelper.ToRadians(-58f));
					bcTLCorner.xOwnerObject = spell;
					bcTLCorner.xAttackPhase = spell.xAttackPhasePlayer;
					spell.xAttackPhasePlayer.lxCurrentColliders.Add(bcTLCorner);

					BoxCollider bcTRCorner = new BoxCollider(new Rectangle(479, 10269, 114, 52), MathHelper.ToRadians(59f));
					bcTRCorner.xOwnerObject = spell;
					bcTRCorner.xAttackPhase = spell.xAttackPhasePlayer;
					spell.xAttackPhasePlayer.lxCurrentColliders.Add(bcTRCorner);

					BoxCollider bcBRCorner = new BoxCollider(new Rectangle(421, 10464, 172, 77), MathHelper.ToRadians(-30f));
					bcBRCorner.xOwnerObject = spell;
					bcBRCorner.xAttackPhase = spell.xAttackPhasePlayer;
					spell.xAttackPhasePlayer.lxCurrentColliders.Add(bcBRCorner);

					BoxCollider bcBLCorner = new BoxCollider(new Rectangle(26, 10449, 149, 66), MathHelper.ToRadians(46f));
					bcBLCorner.xOwnerObject = spell;
					bcBLCorner.xAttackPhase = spell.xAttackPhasePlayer;
					spell.xAttackPhasePlayer.lxCurrentColliders.Add(bcBLCorner);

					spell.xAttackPhasePlayer.RegisterCurrent();
					spell.afCloudParameters = new float[] { iCloudSpeed, 60f };
					// Direction comes from CAS.RandomInLogic, unlike the cosmetic effects in this
					// class, which all draw from CAS.RandomInVisual.
					spell.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
				}
			}
			else if (byInstructionID == 51)
			{
				// Instruction 51: rift state 4, the single burst that removes its own control at
				// phase 150.
				iRiftState = 4;
				iRiftCounter = 0;
				Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
				Program.game.xRenderMaster.xDistortions.fDistortGrade = 0f;
				Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
				Program.game.xRenderMaster.xDistortions.bEffectOn = true;

				OverlayRenderComponent rcOverlay = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
				Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(rcOverlay);
			}
			else if (byInstructionID == 52)
			{
				// Instruction 52 arms the defeat countdown, which Update finishes at tick 60.
				iZhamlaDefeatedCounter++;
			}
			else if (byInstructionID == 53)
			{
				// Instruction 53 turns the rift off and stops both loops. Unless a game-over
				// counter is running, it then blocks each player's input for 20 ticks, moves every
				// player 4000 down, and starts a pixelation transition with 4000 and 10000 as its
				// last arguments.
				iRiftState = 0;

				if (cueFireAmbienceLoop != null)
				{
					cueFireAmbienceLoop.Stop();
				}
				if (cuePriestBeamLoop != null)
				{
					cuePriestBeamLoop.Stop();
				}

				if (Program.game.xStateMaster.xGameOverControl.iGameOverCounter > 0)
				{
					return;
				}
				foreach (PlayerView plaYouDied in Program.game.dixPlayers.Values)
				{
					plaYouDied.xEntity.iServerIgnoreInput = 20;
					plaYouDied.xEntity.xTransform.v2Pos.Y += 4000;
				}
				Program.game.xRenderMaster.xPlayfieldPassTransition = new RenderMaster.PixelationTransition_TimeChange(10, 10, 5, 4000, 10000);
			}
			else if (byInstructionID == 54)
			{
				// Instruction 54 does the same with 14000 as the last argument, and stops no cues.
				iRiftState = 0;

				if (Program.game.xStateMaster.xGameOverControl.iGameOverCounter > 0)
				{
					return;
				}
				foreach (PlayerView plaYouDied in Program.game.dixPlayers.Values)
				{
					plaYouDied.xEntity.iServerIgnoreInput = 20;
					plaYouDied.xEntity.xTransform.v2Pos.Y += 4000;
				}
				Program.game.xRenderMaster.xPlayfieldPassTransition = new RenderMaster.PixelationTransition_TimeChange(10, 10, 5, 4000, 14000);
			}
			else if (byInstructionID == 55)
			{
				// Instruction 55 clears the transformation and rift state, removes the sword and
				// signs, moves the NPC away and parks GuestOrSign01 at (321, 10315).
				iRiftState = 0;
				iRiftCounter = 0;
				iZhamlaTransformEffectStage = 0;
				iZhamlaTransformEffectCounter = 0;
				iZhamlaDarknessFades = 0;

				xRiftArtifactPast.xRenderComponent.AsAnimated().SwitchAnimation(2);

				foreach (FloatingPiece fpiece in lxFloatingPieces)
				{
					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(fpiece.rcFlotingPart, 300, 1f, 0f), true);
					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(fpiece.rcShadowPart, 300, 1f, 0f), true);
				}
				if (xZhamlaSword != null)
				{
					xZhamlaSword.bToBeDestroyed = true;
				}
				Program.game.xRenderMaster.xDistortions = null;

				CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult).xTransform.SetBoth(new Vector2(15000f, 0f));
				CAS.GetNamedEntity(NPCCodex.NPCTypes.GuestOrSign01).xTransform.SetBoth(new Vector2(321, 10315));
				if (xTessenSigns != null)
				{
					xTessenSigns.bToBeDestroyed = true;
				}
				// Fire starts here only if instruction 41 has not already loaded the mask.
				if (acolFireAllowed == null)
				{
					Texture2D txHolder = Program.game.Content.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone03/Outside/firestarter");
					acolFireAllowed = new Color[txHolder.Width * txHolder.Height];
					txHolder.GetData(acolFireAllowed);
					iFireStarter++;
					GoInferno();
				}

				if (!bStartedPlayingZhamlaBattleThemeNaturally)
				{
					Program.game.xSoundSystem.PlaySong("ZhamlaBattle_LoopOnly", true);
				}

				// 1000 is far past 20, so the barrier shows fully risen at once.
				iBarrierAppearCounter = 1000;
			}
			else if (byInstructionID == 56)
			{
				// Instruction 56: inferno rendering off, the boss health bar's render component
				// unregistered, and the tint counter stopped.
				Program.game.xRenderMaster.bInfernoRender = false;
				Boss boss = CAS.GetNamedEntity(NPCCodex.NPCTypes.GuestOrSign01) as Boss;
				(boss.xHPRenderComponent as SoG.ZhamlaTaiMingHPRenderComponent).Unregister();

				iInfernoCounter = 0;
			}
			else if (byInstructionID == 57)
			{
				// Instruction 57 starts the barrier fade-out and the release of stored fires.
				iBarrierDisappearCounter = 1;
			}
			else if (byInstructionID == 58)
			{
				// Instruction 58 arms priests in groups by afParams[0]. 0 arms
				// TaiMing_PriestessTeal and TaiMing_PadawanAnkin and starts the beam loop at pitch
				// -2. 1 arms Feit and Preia at pitch 2. 2 arms the master at pitch 6.
				if (afParams[0] == 0f)
				{
					iBlastTealCounter = 1;
					iBlastAnkinCounter = 1;
					
					cuePriestBeamLoop = Program.game.xSoundSystem.PlayTrackableInterfaceCue("PostBattle_PriestBeamLoop");
					if (cuePriestBeamLoop != null)
					{
						cuePriestBeamLoop.xCue.SetVariable("PitchAdjustment", -2f);
					}
					fCurrentPriestBeamCuePitch = -2;
					fTargetPriestBeamCuePitch = -2;
				}
				else if (afParams[0] == 1f)
				{
					iBlastFeitCounter = 1;
					iBlastPreiaCounter = 1;

					fCurrentPriestBeamCuePitch = 2;
					fTargetPriestBeamCuePitch = 2;
				}
				else if (afParams[0] == 2f)
				{
					iBlastShinsaiCounter = 1;

					fCurrentPriestBeamCuePitch = 6;
					fTargetPriestBeamCuePitch = 6;
				}
			}
			else if (byInstructionID == 59)
			{
				// Instruction 59 starts the dash and pickup.
				iZhamlaPickupPlayerCounter = 1;
			}
			else if (byInstructionID == 60)
			{
				// Instruction 60 starts the blast and stops the pre-blast particles.
				iZhamlaBlastCounter = 1;
				iZhamlaPreBlastCounter = 0;
			}
			else if (byInstructionID == 61)
			{
				// Instruction 61 with parameter 0 clears the player's lift, the inferno, the
				// health bar, the shadow and the rift state, and starts the mix cues if no mix
				// song is playing. Parameter 1 sets an apprentice flag.
				if (afParams[0] == 0f)
				{
					Program.game.xGameSessionData.xMainCharacter.xEntity.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
					Program.game.xRenderMaster.bInfernoRender = false;
					Boss boss = CAS.GetNamedEntity(NPCCodex.NPCTypes.GuestOrSign01) as Boss;
					(boss.xHPRenderComponent as ZhamlaTaiMingHPRenderComponent).Unregister();
					xPlayerShadowRC.Unregister();
					Program.game.xGameSessionData.xMainCharacter.xEntity.xRenderComponent.fVirtualHeight = 0;
					iInfernoCounter = 0;
					iZhamlaPickupPlayerCounter = 0;
					iZhamlaDefeatedCounter = 0;
					iRiftState = 0;
					iRiftCounter = 0;
					Program.game.xRenderMaster.xDistortions = null;
					if (!Program.game.xSoundSystem.bMixSongPlaying)
					{
						Program.game.xSoundSystem.PlayMixCues("TaiMing_Present", "TaiMing_Past");
					}
				}
				else if (afParams[0] == 1f)
				{
					CAS.Flags.Add(FlagCodex.FlagID.TaiMing_ApprenticeFlag5);
				}
			}
			else if (byInstructionID == 62)
			{
				Program.game.xSoundSystem.PlayMixCues("TaiMing_Present", "TaiMing_Past");
			}
			else if (byInstructionID == 63)
			{
				// Instruction 63 stops the carry and sets the player's render offset from
				// afParams[0] and afParams[1].
				iZhamlaPickupPlayerCounter = 0;
				PlayerEntity oPE = Program.game.xGameSessionData.xMainCharacter.xEntity;

				oPE.xRenderComponent.v2OffsetRenderPos = new Vector2(afParams[0], afParams[1]);
			}
			else if (byInstructionID == 64)
			{
				// Instruction 64 creates the summon signs that instructions 65 and 55 use later.
				xTessenSigns = Program.game._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_TessenAdult).xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_TessenSummonSigns, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xTessenSigns.xRenderComponent.fVirtualHeight = 20f;
			}
			else if (byInstructionID == 65)
			{
				xTessenSigns.xRenderComponent.AsAnimated().SwitchAnimation(2);
			}
			else if (byInstructionID == 66)
			{
				// Instruction 66 sets the flag, removes the "Mimic" teleport block and moves the
				// save point to TaiMing.
				CAS.Flags.Add(FlagCodex.FlagID.TaiMing_ApprenticeFlag6);
				Program.game.xLevelMaster.RemoveTeleportDisableReason("Mimic");
				Program.game.xGameSessionData.enSavePoint = SavePoint.SavePointID.TaiMing;
			}
			else if (byInstructionID == 67)
			{
				// Instruction 67 selects the transformation stage from afParams[0] and restarts
				// its counter.
				iZhamlaTransformEffectStage = (int)afParams[0];
				iZhamlaTransformEffectCounter = 1;
			}
			else if (byInstructionID == 68)
			{
				// Instruction 68 creates the sword 13 units above and 1 left of the NPC.
				// Instruction 71 moves it relative to that same anchor.
				xZhamlaSword = Program.game._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult).xTransform.v2Pos + new Vector2(-1f, -13f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_TransformEffect_BurningSword, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xZhamlaSword.xRenderComponent.fVirtualHeight = 40f;
			}
			else if (byInstructionID == 69)
			{
				// Instruction 69 marks the sword for destruction if it exists.
				if (xZhamlaSword != null)
				{
					xZhamlaSword.bToBeDestroyed = true;
				}
			}
			else if (byInstructionID == 70)
			{
				// Instruction 70 restarts the transformation counter, which also restarts stage
				// 3's shake and darkness ramps.
				iZhamlaTransformEffectCounter = 0;
			}
			else if (byInstructionID == 71)
			{
				xZhamlaSword.xTransform.v2Pos = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult).xTransform.v2Pos + new Vector2(-1f, -13f) + new Vector2(afParams[0], afParams[1]);
			}
			else if (byInstructionID == 72)
			{
				// Instruction 72 starts every debris piece rising toward its target height.
				foreach (FloatingPiece fpiece in lxFloatingPieces)
				{
					fpiece.Lift();
				}
			}
			else if (byInstructionID == 73)
			{
				// Instruction 73: the past artifact switches to animation 2, then 60 winter
				// particles burst from 13 above TaiMing_TessenAdult. Sizes are picked one in three
				// each, speed is 1.5 to 5.5, lifetime 110 to 129 ticks, at half animation speed.
				xRiftArtifactPast.xRenderComponent.AsAnimated().SwitchAnimation(1);

				//blast particles from below tessen
				Vector2 v2PointBelowTessen = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_TessenAdult].xTransform.v2Pos + new Vector2(0f, -13f);
				for (int i = 0; i < 60; i++)
				{
					SortedAnimated.SortedAnimatedEffects enAnimated = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;
					int iRandomAnimated = CAS.RandomInVisual.Next(3);
					if (iRandomAnimated == 1)
					{
						enAnimated = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium;
					}
					else if (iRandomAnimated == 2)
					{
						enAnimated = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig;
					}

					Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
					float fVel = 1.5f + 4f * (float)CAS.RandomInVisual.NextDouble();
					_Effect_MovingAnimated x = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2PointBelowTessen, enAnimated, v2Dir * fVel, 110 + CAS.RandomInVisual.Next(20), 20, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
					x.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.5f;
				}
			}
			else if (byInstructionID == 74)
			{
				// Instruction 74 starts the darkness fade and drops all debris.
				iZhamlaDarknessFades = 1;
				foreach (FloatingPiece fpiece in lxFloatingPieces)
				{
					fpiece.Fall();
				}
			}
			else if (byInstructionID == 75)
			{
				// Instruction 75: 40 particles around a point 25 above the NPC, drawn from four
				// types. Faster particles start further out, at 20 + 5 * speed units.
				Vector2 v2PointAtZhammysChest = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_ZhamlaAdult].xTransform.v2Pos + new Vector2(0f, -25f);

				for (int i = 0; i < 40; i++)
				{
					SortedAnimated.SortedAnimatedEffects enAnimated = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall;
					int iRandomAnimated = CAS.RandomInVisual.Next(4);
					if (iRandomAnimated == 1)
					{
						enAnimated = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium;
					}
					else if (iRandomAnimated == 2)
					{
						enAnimated = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleBig;
					}
					else if (iRandomAnimated == 3)
					{
						enAnimated = SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_SwordParticle;
					}

					Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
					float fVel = 1f + 3f * (float)CAS.RandomInVisual.NextDouble();
					_Effect_MovingAnimated x = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2PointAtZhammysChest + v2Dir * (20 + 5 * fVel), enAnimated, v2Dir * fVel, 110 + CAS.RandomInVisual.Next(20), 20, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
				}
			}
			else if (byInstructionID == 76)
			{
				// Instruction 76: a ring of 32 smoke puffs, one per 11.25-degree segment with a
				// random angle inside it.
				Vector2 v2PointAtZhammysChest = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_ZhamlaAdult].xTransform.v2Pos + new Vector2(0f, -5f);
				int iBurstCount = 32;
				for (int i = 0; i < iBurstCount; i++)
				{
					SortedAnimated.SortedAnimatedEffects enAnimated = SortedAnimated.SortedAnimatedEffects.Particle_SmokeBig01;
					int iRandomAnimated = CAS.RandomInVisual.Next(2);
					if (iRandomAnimated == 1)
					{
						enAnimated = SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall02;
					}

					float fSegment = MathHelper.TwoPi / iBurstCount;
					Vector2 v2Dir = Utility.RadiansToVector2(fSegment * i + (float)CAS.RandomInVisual.NextDouble() * fSegment);
					float fVel = 1.5f + 1f * (float)CAS.RandomInVisual.NextDouble();

					// Vertical motion is scaled by 0.56, which flattens the ring into an ellipse.
					v2Dir *= new Vector2(1, 0.56f);
					_Effect_MovingAnimated x = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2PointAtZhammysChest + v2Dir * 10, enAnimated, v2Dir * fVel, 20 + CAS.RandomInVisual.Next(10), 10, 0.88f, RenderMaster.SubRenderLayer.Unregistered));
					x.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(100);
					x.fRotationMod = -0.1f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
				}
			}
			else if (byInstructionID == 77)
			{
				// Instruction 77 starts the pre-blast particles, which instruction 60 stops.
				iZhamlaPreBlastCounter = 1;
			}
			else if (byInstructionID == 78)
			{
				// Instruction 78: the present artifact switches to animation 3 and 40 winter
				// particles burst from 6 above it.
				xRiftArtifactPresent.xRenderComponent.AsAnimated().SwitchAnimation(3);
				Vector2 v2PointBelowTessen = xRiftArtifactPresent.xTransform.v2Pos + new Vector2(0f, -6f);
				for (int i = 0; i < 40; i++)
				{
					SortedAnimated.SortedAnimatedEffects enAnimated = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;
					int iRandomAnimated = CAS.RandomInVisual.Next(3);
					if (iRandomAnimated == 1)
					{
						enAnimated = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium;
					}
					else if (iRandomAnimated == 2)
					{
						enAnimated = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig;
					}

					Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
					float fVel = 1.5f + 4f * (float)CAS.RandomInVisual.NextDouble();
					_Effect_MovingAnimated x = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2PointBelowTessen, enAnimated, v2Dir * fVel, 110 + CAS.RandomInVisual.Next(20), 20, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
					x.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.5f;
				}
			}
		}

		/// <summary>
		/// Turns inferno rendering off when the zone is left, whichever stage the scene reached.
		/// </summary>
		public override void OnZoneOut()
		{
			Program.game.xRenderMaster.bInfernoRender = false;
		}

		/// <summary>
		/// A debris sprite with a fixed shadow. Lift eases the sprite up toward fTargetYOffset, and
		/// Fall drops it back with growing speed. The owner must call Update every tick, as the
		/// outer Update does for each piece.
		/// </summary>
		public class FloatingPiece
		{
			public StaticRenderComponent rcShadowPart;
			public StaticRenderComponent rcFlotingPart;
			public float fTargetYOffset;
			public int iState;
			private float fFallAccel;

			public FloatingPiece(string sAsset, Vector2 v2Pos, Vector2 v2Offset, float fTargetY)
			{
				fTargetYOffset = fTargetY;

				// The shadow stays one unit below the base position at 40% black and never moves.
				rcShadowPart = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(sAsset), new TransformComponent(v2Pos + new Vector2(0f, 1f)));
				rcShadowPart.v2Offset = v2Offset;
				rcShadowPart.cColor = Color.Black * 0.4f;
				Program.game.xRenderMaster.RegisterShadowLayer(rcShadowPart, 60);

				rcFlotingPart = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(sAsset), new TransformComponent(v2Pos));
				rcFlotingPart.v2Offset = v2Offset;
				// Only the raised sprite carries the shader effect. It is moved through
				// v2OffsetRenderPos, so its transform stays on the shadow's line.
				rcFlotingPart.SetEffect(Program.game.dsxEffects["FrackingAA"], 10);
				Program.game.xRenderMaster.RegisterSortedRenderComponent(rcFlotingPart);
			}

			public void Fall()
			{
				// Resets the acceleration, so each fall starts from rest wherever the piece is.
				iState = -1;
				fFallAccel = 0f;
			}

			public void Lift()
			{
				iState = 1;
			}

			public void Update()
			{
				// Each tick closes 2.5% of the remaining gap. Toward a target of 20, the first
				// tick moves to -0.5, and after about 91 ticks the piece is within 10% of the
				// target. Lift never ends by itself.
				if (iState == 1)
				{
					rcFlotingPart.v2OffsetRenderPos.Y = MathHelper.Lerp(rcFlotingPart.v2OffsetRenderPos.Y, -fTargetYOffset, 0.025f);
				}
				else if (iState == -1)
				{
					// Speed grows by 0.02 and then 5% per tick: 0 on the first tick, 0.021 on the
					// second and about 0.043 on the third. Reaching 0 snaps the piece there and
					// sets state 0, which stops it moving.
					rcFlotingPart.v2OffsetRenderPos.Y += fFallAccel;
					fFallAccel += 0.02f;
					fFallAccel *= 1.05f;
					if (rcFlotingPart.v2OffsetRenderPos.Y >= 0f)
					{
						rcFlotingPart.v2OffsetRenderPos.Y = 0f;
						iState = 0;
					}
				}
			}
		}
	}
}
