/*
 * Builds and advances the visual state of a three-generator sequence: crystals, screens, power
 * lines, keyholes, glow trails and a full-screen darkness overlay. OnAdd creates the overlay and
 * four crystals. It then replays the finished state of each generator whose story flag is already
 * set, so a level built after those flags were set shows the earlier progress. OnInstruction is
 * the live path: each instruction ID adds or re-animates one piece. IDs 0–8 cover the main
 * generator, 10–19 the second, 20–29 the third, and 100, 200 and 201 cover resets and partition
 * jumps. Update runs the darkness fade that instructions 19 and 29 start through the shared
 * iDarknessGoGo field, and second and third generator parts reuse the main layout by offsetting
 * from v2MainGeneratorOrigin.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
	/// <summary>
	/// Keeps references to the effects it creates so that later instructions can switch their
	/// animations. The screen, emblem, keyboard and power fields are shared by all three
	/// generators, so once a later generator's parts are created these fields point only at the
	/// newest ones.
	/// </summary>
	public class FlyingTemple_MainGeneratorBagman : Bagman
	{
		/// <summary>
		/// Big screen, side screens, emblem and keyboard of whichever generator was built most
		/// recently. OnAdd's flag blocks and instructions 0–2, 8, 10–12, 18, 20–22 and 28 overwrite
		/// them in place.
		/// </summary>
		public SortedAnimated xBigScreenEffect;
		public SortedAnimated xLeftScreenEffect;
		public SortedAnimated xRightScreenEffect;
		public SortedAnimated xEmblemEffect;
		public SortedAnimated xKeyboardEffect;
		/// <summary>
		/// Four power-line effects. Each time the top pair is created, both are given
		/// fVirtualHeight 70.
		/// </summary>
		public SortedAnimated xTopLeftPower;
		public SortedAnimated xTopRightPower;
		public SortedAnimated xBotRightPower;
		public SortedAnimated xBotLeftPower;
		/// <summary>
		/// Created once in OnAdd whatever the flags are. Instructions 6, 16 and 26 switch their
		/// animations and rely on OnAdd having run first; otherwise these fields are null.
		/// </summary>
		public SortedAnimated xCrystalBotLeft;
		public SortedAnimated xCrystalTopLeft;
		public SortedAnimated xCrystalBotRight;
		public SortedAnimated xCrystalTopRight;
		/// <summary>
		/// Keyhole effects, placed at fixed absolute positions rather than origin-offset ones.
		/// </summary>
		public SortedAnimated xLockLightBot;
		public SortedAnimated xLockLightMid;
		public SortedAnimated xLockLightTop;
		/// <summary>
		/// Black overlay registered above all other rendering. fAlpha 0 leaves it invisible and 1
		/// covers fully. It is written by OnAdd, Update and instructions 200 and 201.
		/// </summary>
		public OverlayRenderComponent xDarkness;
		/// <summary>
		/// Fade direction read by Update: positive fades the overlay in, negative fades it out, and
		/// zero leaves it alone. Instructions 19 and 29 set it to 1 or -1, and Update returns it to
		/// 0 once alpha reaches 1 or 0.
		/// </summary>
		public int iDarknessGoGo;
		/// <summary>
		/// Main generator floor glow, set by OnAdd when the first flag is set or by instruction 5.
		/// Instructions 11 and 21 cast its render component and write iCounter, so one of those
		/// setters must have run before them or the access hits null.
		/// </summary>
		public _Effect_GlowTrailAfterglow xFirstGlow;
		/// <summary>
		/// Holds the last floor-light trail created for the second or third generator. Where a
		/// branch assigns it twice, only the second trail stays referenced here.
		/// </summary>
		public _Effect_GlowTrailAfterglow xSecondGlow;
		/// <summary>
		/// Floor trail set by instruction 15 or 25 with parameter 0 and by the second and third
		/// restore blocks in OnAdd.
		/// </summary>
		public _Effect_GlowTrailAfterglow xSecondGlow_Right;

		/// <summary>
		/// Main-generator positions are written in the main room's coordinates. v2MainGeneratorOrigin holds the same
		/// point as v2StartOfMainGenerator, and the other generators reuse those positions by
		/// subtracting v2MainGeneratorOrigin and adding their own start.
		/// </summary>
		public Vector2 v2StartOfMainGenerator = new Vector2(158f, 497f);
		public Vector2 v2MainGeneratorOrigin = new Vector2(158f, 497f);
		/// <summary>
		/// With the origin subtracted, a main-layout point becomes an offset. The big screen at
		/// (282, 547) minus (158, 497) is (124, 50), so the second generator's big screen lands at
		/// (10256, 117).
		/// </summary>
		public Vector2 v2StartOfSecondGenerator = new Vector2(10132, 67);
		/// <summary>
		/// The same (124, 50) offset added to this start puts the third generator's big screen at
		/// (20276, 292).
		/// </summary>
		public Vector2 v2StartOfThirdGenerator = new Vector2(20152, 242);

		/// <summary>
		/// Builds the room state: the overlay and crystals first, then one block per story flag
		/// that recreates that generator's finished effects. The three flag checks are independent,
		/// so with all flags set every block runs in order and crystals and shared fields end in
		/// the third block's state. Instruction 100 calls this again after clearing effects, so it
		/// has to stay safe to call more than once.
		/// </summary>
		public override void OnAdd()
		{
			// Covers a 640 by 360 rectangle in black. Starting at alpha 0 keeps it invisible until
			// a fade begins.
			xDarkness = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
			xDarkness.fAlpha = 0f;
			// Registered above all so the overlay draws over the whole scene. Instructions 100,
			// 200 and 201 unregister it again.
			Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xDarkness);

			// The crystals come before any flag check because every flag block switches their
			// animations and would otherwise dereference null fields.
			xCrystalBotLeft = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(74f, 418f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Crystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			xCrystalBotRight = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(572f, 418f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Crystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			xCrystalTopLeft = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(134f, 335f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Crystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			xCrystalTopRight = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(512f, 335f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Crystal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));


			// Main generator finished: the bottom crystals go to animation 2, and every
			// main-generator part is placed at its absolute position in its restored animation.
			if (Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_FlyingTemple_StartedGeneratorA)) //00: Main Generator
			{
				(xCrystalBotLeft.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying); //Crystals online
				(xCrystalBotRight.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying); //Crystals online

				// Each restored part is created and then switched straight to its final animation.
				// The live instructions only create these effects and leave the animation as
				// created.
				xBigScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(282f, 547f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_BigScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBigScreenEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

				xEmblemEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(305f, 503f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Emblem, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xEmblemEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				xKeyboardEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(294f, 589f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Keyboard, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xKeyboardEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				xLeftScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(231f, 546f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_LeftScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xLeftScreenEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				xRightScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(390f, 546f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_RightScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xRightScreenEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

				// The restore uses animation indices 4 to 7 for the four power lines. Instructions
				// 3 and 4 use 1 to 3 when the lines first appear.
				xTopLeftPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(221f, 497f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xTopLeftPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
				xTopRightPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(324f, 497f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xTopRightPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(5, Animation.CancelOptions.RestartIfPlaying);
				xBotLeftPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(171f, 525f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBotLeftPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(6, Animation.CancelOptions.RestartIfPlaying);
				xBotRightPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(429f, 525f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBotRightPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(7, Animation.CancelOptions.RestartIfPlaying);
				// Matches the virtual height instruction 3 gives the top pair.
				xTopLeftPower.xRenderComponent.fVirtualHeight = 70f;
				xTopRightPower.xRenderComponent.fVirtualHeight = 70f;

				// Absolute position, the same one instruction 7 uses for the bottom keyhole.
				xLockLightBot = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(315f, 188f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Keyhole, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xLockLightBot.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
				
				// Same texture, position and colour as instruction 5, but with 2 as the last
				// argument where instruction 5 passes 300.
				xFirstGlow = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/GeneratorEffects/floorlights_generator1"),
				                                                                  new Vector2(0, 400), new Color(58, 251, 103), 0.1f, 1, 2));
			}
			// Second generator restore. It uses the main-generator layout shifted by -v2MainGeneratorOrigin +
			// v2StartOfSecondGenerator.
			if (Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_FlyingTemple_StartedGeneratorB)) //01: Second Generator
			{
				(xCrystalTopLeft.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying); //Crystals online
				(xCrystalTopRight.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying); //Crystals online
				(xCrystalBotLeft.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying); //Crystals done
				(xCrystalBotRight.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying); //Crystals done
				
				// Each position here is the main-layout point minus v2MainGeneratorOrigin plus
				// v2StartOfSecondGenerator, the same sum instructions 10–18 use.
				xBigScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(282f, 547f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_BigScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBigScreenEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

				xEmblemEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(305f, 503f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Emblem, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xEmblemEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				xKeyboardEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(294f, 589f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Keyboard, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xKeyboardEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				xLeftScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(231f, 546f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_LeftScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xLeftScreenEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				xRightScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(390f, 546f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_RightScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xRightScreenEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

				xTopLeftPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(221f, 497f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xTopLeftPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
				xTopRightPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(324f, 497f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xTopRightPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(5, Animation.CancelOptions.RestartIfPlaying);
				xBotLeftPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(171f, 525f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBotLeftPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(6, Animation.CancelOptions.RestartIfPlaying);
				xBotRightPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(429f, 525f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBotRightPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(7, Animation.CancelOptions.RestartIfPlaying);
				xTopLeftPower.xRenderComponent.fVirtualHeight = 70f;
				xTopRightPower.xRenderComponent.fVirtualHeight = 70f;

				// Middle keyhole at the absolute position instruction 17 uses; it does not follow
				// the generator offset.
				xLockLightMid = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(315f, 162f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Keyhole, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xLockLightMid.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
				// The floor and wall trail positions are absolute, not derived from v2MainGeneratorOrigin.
				xSecondGlow_Right = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_rightgenerator_floor"),
				                                                                                        new Vector2(10101, 132), new Color(58, 251, 103), 0.1f, 1, 2));
				// Floor lights 2a and 2b share the start (15, 325). After the next statement the
				// field holds only the 2b trail.
				xSecondGlow = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/GeneratorEffects/floorlights_generator2a"),
				                                                                                          new Vector2(15, 325), new Color(58, 251, 103), 0.1f, 1, 2));
				xSecondGlow = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/GeneratorEffects/floorlights_generator2b"),
				                                                                                  new Vector2(15, 325), new Color(58, 251, 103), 0.1f, 1, 2));
				// Wall trail added without a stored reference. Unlike instruction 15 with
				// parameter 3, its counter is left as created.
				Program.game._EffectMaster_AddEffect(new _Effect_GlowTrail(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_rightgenerator_wall"),
				                                                           new Vector2(10103, 22), new Color(191, 255, 241), 0.09f, 4, 400));
			}
			// Third generator finished: all four crystals go to animation 4, the third layout is
			// placed, and the boss gate and main-generator wall trail appear. No keyhole effect is
			// created in this block.
			if (Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_FlyingTemple_StartedGeneratorC)) //02: Third generator
			{
				(xCrystalTopLeft.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying); //Crystals done
				(xCrystalTopRight.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying); //Crystals done
				(xCrystalBotLeft.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying); //Crystals done
				(xCrystalBotRight.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying); //Crystals done
				 
				// Same layout again, now shifted by v2StartOfThirdGenerator as instructions 20–28
				// do.
				xBigScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(282f, 547f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_BigScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBigScreenEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

				xEmblemEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(305f, 503f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Emblem, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xEmblemEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				xKeyboardEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(294f, 589f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Keyboard, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xKeyboardEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				xLeftScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(231f, 546f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_LeftScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xLeftScreenEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				xRightScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(390f, 546f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_RightScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xRightScreenEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

				xTopLeftPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(221f, 497f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xTopLeftPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
				xTopRightPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(324f, 497f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xTopRightPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(5, Animation.CancelOptions.RestartIfPlaying);
				xBotLeftPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(171f, 525f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBotLeftPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(6, Animation.CancelOptions.RestartIfPlaying);
				xBotRightPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(429f, 525f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBotRightPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(7, Animation.CancelOptions.RestartIfPlaying);
				xTopLeftPower.xRenderComponent.fVirtualHeight = 70f;
				xTopRightPower.xRenderComponent.fVirtualHeight = 70f;

				// Here the floor trail goes into xSecondGlow_Right, as in instruction 25 with
				// parameter 0.
				xSecondGlow_Right = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_leftgenerator_floor"),
				                                                                                        new Vector2(20113f, 151f), new Color(58, 251, 103), 0.1f, 1, 2));
				xSecondGlow = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/GeneratorEffects/floorlights_generator3a"),
				                                                                                          new Vector2(22, 334), new Color(58, 251, 103), 0.1f, 1, 2));
				// Floor lights 3b have their own start (145, 253), unlike 2a and 2b, which share
				// one.
				xSecondGlow = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/GeneratorEffects/floorlights_generator3b"),
				                                                                                  new Vector2(145, 253), new Color(58, 251, 103), 0.1f, 1, 2));
				Program.game._EffectMaster_AddEffect(new _Effect_GlowTrail(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_leftgenerator_wall"),
				                                                           new Vector2(20113, 84), new Color(191, 255, 241), 0.09f, 4, 400));

				(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(253, 114), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_BossGate, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				// Same texture and position as instruction 25 with parameter 4, but restored with
				// 0.14f, 3 and 300 instead of 0.09f, 4 and 400, and with no counter change.
				Program.game._EffectMaster_AddEffect(new _Effect_GlowTrail(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_maingeneratorwall"),
				                                                           new Vector2(22, 62), new Color(191, 255, 241), 0.14f, 3, 300));
			}
		}

		/// <summary>
		/// Steps the darkness fade by 0.025 per call, so a full fade from 0 to 1 takes about 40
		/// calls. The two blocks are exclusive because iDarknessGoGo cannot be both above and below
		/// zero.
		/// </summary>
		public override void Update()
		{
			if (iDarknessGoGo > 0)
			{
				xDarkness.fAlpha += 0.025f;
				// Float steps of 0.025 may pass 1 slightly, so alpha is pinned to 1 and clearing
				// the direction stops further steps.
				if (xDarkness.fAlpha >= 1f)
				{
					xDarkness.fAlpha = 1f;
					iDarknessGoGo = 0;
				}
			}

			if (iDarknessGoGo < 0)
			{
				xDarkness.fAlpha -= 0.025f;
				// Mirror of the fade-in: alpha is pinned to 0, and clearing the direction leaves
				// the overlay invisible until the next instruction.
				if (xDarkness.fAlpha <= 0f)
				{
					xDarkness.fAlpha = 0f;
					iDarknessGoGo = 0;
				}
			}
		}

		#region method InstructionalBagman_Receiver_Zone9_FlyingTemple_Generator
		/// <summary>
		/// Dispatches on byInstructionID, with afParams carrying a sub-choice for some IDs. The IDs
		/// are tested in three separate if/else chains, with 100, 200 and 201 hanging off the end
		/// of the third. Because every ID is distinct, at most one branch runs and any other ID
		/// does nothing. Most branches only create an effect and store it; animation switches for
		/// crystals come from their own IDs.
		/// </summary>
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			#region 0-9
			// Besides placing the keyboard, this sets the session's save point to FlyingTemple.
			if (byInstructionID == 0) //Keyboard dude on main generator
			{
				xKeyboardEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(294f, 589f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Keyboard, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				Program.game.xGameSessionData.enSavePoint = SavePoint.SavePointID.FlyingTemple;
			}
			else if (byInstructionID == 1) //Big screen on main generator
			{
				xBigScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(282f, 547f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_BigScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 2) //Left and Right screen
			{
				xLeftScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(231f, 546f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_LeftScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xRightScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(390f, 546f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_RightScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 3) //Top power on maingenerator
			{
				// Only the top-right line gets an explicit animation switch; the top-left keeps
				// the animation it was created with.
				xTopLeftPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(221f, 497f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xTopRightPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(324f, 497f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xTopRightPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
				xTopLeftPower.xRenderComponent.fVirtualHeight = 70f;
				xTopRightPower.xRenderComponent.fVirtualHeight = 70f;
			}
			else if (byInstructionID == 4) // Bottom PowerLines on maings
			{
				// The bottom pair get animations 2 and 3, one each, the same pattern instructions
				// 14 and 24 use for the other generators.
				xBotLeftPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(171f, 525f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBotLeftPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
				xBotRightPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(429f, 525f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBotRightPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
			}
			else if (byInstructionID == 5) // On generator1
			{
				// Kept in xFirstGlow so that instructions 11 and 21 can later set its counter; the
				// last argument is 300 here, against 2 in the restore.
				xFirstGlow = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/GeneratorEffects/floorlights_generator1"),
				                                                                                          new Vector2(0, 400), new Color(58, 251, 103), 0.1f, 1, 300));
			}
			else if (byInstructionID == 6) // Crystals 1
			{
				(xCrystalBotLeft.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
				(xCrystalBotRight.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
			}
			else if (byInstructionID == 7) // Lock with light
			{
				xLockLightBot = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(315f, 188f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Keyhole, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 8) //Emblem
			{
				xEmblemEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(305f, 503f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Emblem, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			}
			#endregion
			#region 10-19
			// Second generator: positions are the main layout shifted by -v2MainGeneratorOrigin +
			// v2StartOfSecondGenerator. For example, the keyboard at (294, 589) becomes (136, 92)
			// + (10132, 67) = (10268, 159).
			if (byInstructionID == 10) //Keyboard
			{
				xKeyboardEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(294f, 589f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Keyboard, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 11) //Screenz 
			{
				// Along with the second big screen, the main floor glow's counter is set to -200.
				// This throws if xFirstGlow is still null, for example when instruction 5 never
				// ran and the first flag was not set at OnAdd.
				xBigScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(282f, 547f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_BigScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xFirstGlow.xRenderComponent as GlowTrailConPostRenderComponent).iCounter = -200;
			}
			else if (byInstructionID == 12) //Left and Right screen
			{
				xLeftScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(231f, 546f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_LeftScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xRightScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(390f, 546f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_RightScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 13) //Top power on generator
			{
				// Top-left x 221 minus origin x 158 gives an offset of 63, so the line sits at x
				// 10195 and y 67.
				xTopLeftPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(221f, 497f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xTopRightPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(323f, 497f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xTopRightPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
				xTopLeftPower.xRenderComponent.fVirtualHeight = 70f;
				xTopRightPower.xRenderComponent.fVirtualHeight = 70f;
			}
			else if (byInstructionID == 14) // Bottom PowerLines 
			{
				xBotLeftPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(171f, 525f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBotLeftPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
				xBotRightPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(429f, 525f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBotRightPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
			}
			else if (byInstructionID == 15) // Glow trails on generator 2
			{
				// afParams[0] picks one of four trails, 0 to 3, and values outside that add
				// nothing. The index is read without a length check, so an empty afParams throws
				// IndexOutOfRangeException.
				if (afParams[0] == 0)//0R
				{
					xSecondGlow_Right = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_rightgenerator_floor"),
					                                                                                        new Vector2(10101f, 132), new Color(58, 251, 103), 0.1f, 1, 300));
				}
				else if (afParams[0] == 1)//1L
				{
					xSecondGlow = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/GeneratorEffects/floorlights_generator2a"),
					                                                                                          new Vector2(15, 325), new Color(58, 251, 103), 0.1f, 1, 300));
				}
				else if (afParams[0] == 2)//2L
				{
					xSecondGlow = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/GeneratorEffects/floorlights_generator2b"),
					                                                                                  new Vector2(15, 325), new Color(58, 251, 103), 0.1f, 1, 300));
				}
				else if (afParams[0] == 3)//3R
				{
					// The wall trail is not kept in a field; its counter is set to -300 straight
					// after creation through a local.
					_Effect_GlowTrail t = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrail(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_rightgenerator_wall"),
					                                                                                new Vector2(10103, 22), new Color(191, 255, 241), 0.09f, 4, 400));
					(t.xRenderComponent as GlowTrailRenderComponent).iCounter = -300;
				}
			}
			else if (byInstructionID == 16) // CrystalsDone
			{
				// The length check sends a call with no parameters to the else branch. The value 1
				// starts the top crystals (animation 1); no parameter or any other value moves the
				// bottom crystals to animation 3.
				if (afParams.Length > 0 && afParams[0] == 1)
				{
					(xCrystalTopLeft.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
					(xCrystalTopRight.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
				}
				else
				{
					(xCrystalBotLeft.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying); //Crystals done
					(xCrystalBotRight.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying); //Crystals done
				}
			}
			else if (byInstructionID == 17) // Lock with light
			{
				// Absolute position, the same one OnAdd's second-flag block uses for the middle
				// keyhole.
				xLockLightMid = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(315f, 162f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Keyhole, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 18) //Emblem
			{
				xEmblemEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(305f, 503f) - v2MainGeneratorOrigin + v2StartOfSecondGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Emblem, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 19) //Movement
			{
				// Sub-command: 0 fades the overlay in, 1 fades it out, and 2 and 3 move to level
				// partition 0 or 1. Other values do nothing, and afParams must hold at least one
				// value or the read throws.
				if (afParams[0] == 0f)
				{
					iDarknessGoGo = 1;
				}
				else if (afParams[0] == 1f)
				{
					iDarknessGoGo = -1;
				}
				else if (afParams[0] == 2f)
				{
					// The current bounds are set to the partition's physical area before the
					// partition is entered. Index 1 below requires the level to have at least two
					// partitions.
					Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[0].recPhysicalArea;
					Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[0]);
				}
				else if (afParams[0] == 3f)
				{
					Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[1].recPhysicalArea;
					Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[1]);
				}
			}

			#endregion
			#region 20-29
			// Third generator: the same layout shifted by v2StartOfThirdGenerator. The keyboard's
			// (136, 92) offset puts it at (20288, 334).
			if (byInstructionID == 20) //Keyboard
			{
				xKeyboardEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(294f, 589f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Keyboard, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 21) //Big screen
			{
				// Sets the main floor glow's counter to +200, the opposite sign of instruction
				// 11's -200. Like 11, it needs xFirstGlow to be set.
				xBigScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(282f, 547f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_BigScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xFirstGlow.xRenderComponent as GlowTrailConPostRenderComponent).iCounter = +200;
			}
			else if (byInstructionID == 22) //Left and Right screen
			{
				xLeftScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(231f, 546f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_LeftScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xRightScreenEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(390f, 546f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_RightScreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 23) //Top power on generator
			{
				xTopLeftPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(221f, 497f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xTopRightPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(323f, 497f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xTopRightPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
				xTopLeftPower.xRenderComponent.fVirtualHeight = 70f;
				xTopRightPower.xRenderComponent.fVirtualHeight = 70f;
			}
			else if (byInstructionID == 24) // Bottom PowerLines
			{
				xBotLeftPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(171f, 525f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBotLeftPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
				xBotRightPower = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(429f, 525f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Powerlines, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				(xBotRightPower.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
			}
			else if (byInstructionID == 25) // Glow trails on generator 3
			{
				// Five sub-choices, 0 to 4. As with instruction 15, an empty afParams throws, and
				// unmatched values add nothing.
				if (afParams[0] == 0)//0L
				{
					xSecondGlow_Right = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_leftgenerator_floor"),
					                                                                                        new Vector2(20113f, 151f), new Color(58, 251, 103), 0.1f, 1, 300));
				}
				else if (afParams[0] == 1f) //1R
				{
					xSecondGlow = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/GeneratorEffects/floorlights_generator3a"),
					                                                                                          new Vector2(22, 334), new Color(58, 251, 103), 0.1f, 1, 300));
				}
				else if (afParams[0] == 2f) //2R
				{
					xSecondGlow = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrailAfterglow(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/GeneratorEffects/floorlights_generator3b"),
					                                                                                  new Vector2(145, 253), new Color(58, 251, 103), 0.1f, 1, 300));
				}
				else if (afParams[0] == 3f) //3L
				{
					_Effect_GlowTrail t = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrail(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_leftgenerator_wall"),
					                                                                                new Vector2(20113, 84), new Color(191, 255, 241), 0.09f, 4, 400));
					(t.xRenderComponent as GlowTrailRenderComponent).iCounter = -300;
				}
				else if (afParams[0] == 4f)
				{ 	//4 (Wall in top of Main generator)
					// Main-generator wall trail, created with the same arguments and -300 counter
					// as the other two wall trails in these branches.
					_Effect_GlowTrail t = Program.game._EffectMaster_AddEffect(new _Effect_GlowTrail(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_maingeneratorwall"),
					                                                                                new Vector2(22, 62), new Color(191, 255, 241), 0.09f, 4, 400));
					(t.xRenderComponent as GlowTrailRenderComponent).iCounter = -300;
				}
			}
			else if (byInstructionID == 26) // CrystalsDone
			{
				// Parameter 1 adds the boss gate without storing it or switching its animation,
				// whereas OnAdd's third-flag block switches it to animation 1. Any other value, or
				// none, moves the top crystals to animation 3.
				if (afParams.Length > 0 && afParams[0] == 1)
				{
					Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(253, 114), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_BossGate, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				}
				else
				{
					(xCrystalTopLeft.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying); //Crystals done
					(xCrystalTopRight.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying); //Crystals done
				}
			}
			else if (byInstructionID == 27) // Lock with light
			{
				// Also stored in xLockLightMid, replacing any keyhole instruction 17 left there,
				// at y 137.
				xLockLightMid = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(315f, 137f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Keyhole, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 28) //Emblem
			{
				xEmblemEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(305f, 503f) - v2MainGeneratorOrigin + v2StartOfThirdGenerator, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_GeneratorEffects_Emblem, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			}
			else if (byInstructionID == 29) //Movement
			{
				// Same as instruction 19, plus option 4, which moves to partition 2 and needs the
				// level to have a third partition.
				if (afParams[0] == 0f)
				{
					iDarknessGoGo = 1;
				}
				else if (afParams[0] == 1f)
				{
					iDarknessGoGo = -1;
				}
				else if (afParams[0] == 2f)
				{
					Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[0].recPhysicalArea;
					Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[0]);
				}
				else if (afParams[0] == 3f)
				{
					Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[1].recPhysicalArea;
					Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[1]);
				}
				else if (afParams[0] == 4f)
				{
					Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[2].recPhysicalArea;
					Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[2]);
				}
			}

			#endregion

			#region ByPass
			else if (byInstructionID == 100) //Instantkill reset
			{
				// Reset: the overlay is unregistered first because the OnAdd call below replaces
				// xDarkness with a new one, after which the old overlay could no longer be reached
				// through the field.
				Program.game.xRenderMaster.UnregisterRenderComponenent(xDarkness);
				// Marks every effect for destruction except those of spell type
				// _Magic_Wind_StaticTouch. The sweep runs before OnAdd, so it covers only effects
				// that existed before the reset.
				foreach (IEffect e in Program.game.lxEffects)
				{
					if (e.enSpellType != SpellCodex.SpellTypes._Magic_Wind_StaticTouch)
						e.bToBeDestroyed = true;
				}
				// Rebuilds the overlay, crystals and flag-based generator state as on the first
				// add; progress made only through instructions since then, without flags, is not
				// replayed.
				OnAdd();
				// Clears any fade in progress so that Update leaves the new overlay at alpha 0.
				iDarknessGoGo = 0;
			}
			else if (byInstructionID == 200) //Instantkill MidwayPtBypass
			{
				// Jumps straight to partition 1, then hides and unregisters the overlay so the
				// jump is not left under a dark screen.
				Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[1].recPhysicalArea;
				Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[1]);
				xDarkness.fAlpha = 0f;
				Program.game.xRenderMaster.UnregisterRenderComponenent(xDarkness);
			}
			else if (byInstructionID == 201) //Instantkill FinalPtBypass
			{
				// Same as instruction 200 but for partition 2, so the level needs at least three
				// partitions.
				Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[2].recPhysicalArea;
				Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[2]);
				xDarkness.fAlpha = 0f;
				Program.game.xRenderMaster.UnregisterRenderComponenent(xDarkness);
			}
			#endregion
		}
		#endregion
	}
}
