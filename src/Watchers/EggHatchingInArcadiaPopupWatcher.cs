/*
 * Shows a modal popup in which an egg shakes, cracks open and reveals a newly hatched NPC, with
 * its name on a plate beneath. OnAdd registers Render as a GUI render delegate, takes over input
 * and loads the egg textures for the NPC type. Update then drives three counters: iAppearCounter
 * for the fade-in and flash, iState with iCounter for shaking, breaking and the reveal, and
 * iClosingCounter for the fade-out. ProcessInput only lets the player skip the shaking or close
 * the popup after the reveal. When closing ends, the next queued NPC notice is shown, or else the
 * players fade back in.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
	public class EggHatchingInArcadiaPopupWatcher : Watcher, ICanHazInput
	{
		/// <summary>
		/// Created in OnAdd; its fAlpha is the popup's overall opacity, ramped up while appearing
		/// and down while closing, and multiplied into every draw in Render.
		/// </summary>
		public DelegateRenderComponent delRender;
		public NPCCodex.NPCTypes enNPC;
		public AnimatedRenderComponent xCurrentNPCAnimation;

		public int iClosingCounter;
		/// <summary>
		/// Starts at 1 and counts up to 4 while fading in, then becomes -1 and counts down every
		/// Update with no lower stop; content is drawn from -1 on and the flash overlay until -10.
		/// </summary>
		public int iAppearCounter;

		/// <summary>
		/// Updates since the current iState began; iState is 0 while the egg shakes, 1 while it
		/// breaks and 2 once the NPC is revealed.
		/// </summary>
		public int iCounter;
		public int iState;

		public Texture2D txEggShake;
		public Texture2D txEggBreak;
		public Texture2D txEggBreakBack;

		public EggHatchingInArcadiaPopupWatcher(NPCCodex.NPCTypes enNPC)
		{
			this.enNPC = enNPC;
		}

		public void Render(SpriteBatch spriteBatch)
		{
			Vector2 v2Center = new Vector2(320f, 180f);
			LibraryTextAsTexture xNotice = RenderMaster.xLocalizedTextures.txArcadeMode_ArcadiaHUD_NewEggHatched;
			int iBoxWidth = Math.Max(110, xNotice.recActualRenderSpace.Width) + 24;
			int iPNGHeight = xCurrentNPCAnimation.dixAnimations[0].iCellRenderHeight;
			int iPNGWidth = xCurrentNPCAnimation.dixAnimations[0].iCellRenderWidth;
			Vector2 v2PositionOffset = xCurrentNPCAnimation.dixAnimations[0].v2PositionOffset;
			int deltaY = 0;
			// Short sprites are padded to 56 and the layout moves up by half the padding to stay
			// centered; a 40-high cell pads by 16, so offset.Y grows by 8 and the center goes from
			// 180 to 172.
			if (iPNGHeight < 56)
			{
				v2PositionOffset.Y += (56 - iPNGHeight) / 2;
				deltaY = (56 - iPNGHeight) / 2;
				iPNGHeight = 56;
			}
			if (iPNGWidth < 40)
			{
				iPNGWidth = 40;
			}
			v2Center.Y -= deltaY;

			xCurrentNPCAnimation.xTransform.v2Pos = v2Center;

			// The frame starts 10 pixels above the sprite and is 29 pixels taller than it, leaving
			// room for the banner at its top.
			Rectangle recBox = new Rectangle((int)v2Center.X - iBoxWidth / 2, (int)v2Center.Y - (int)v2PositionOffset.Y - 10, iBoxWidth, iPNGHeight + 10 + 19);
			Rectangle recPNGBox = new Rectangle((int)v2Center.X - iPNGWidth / 2 - 3, (int)v2Center.Y - (int)v2PositionOffset.Y - 2, iPNGWidth + 6, iPNGHeight + 5);

			string NPCNLocalHandle = NPCCodex.GetNPCNameHandle(enNPC);
			string NPCNLocalCategory = "NPCNames";
			if (NPCNLocalHandle.Contains("_Name"))
			{
				NPCNLocalCategory = "Enemies";
			}

			string txName = CAS.GetLibraryText(NPCNLocalCategory, NPCNLocalHandle);
			SpriteFont xFontUsed = FontManager.Bold8Spacing1;
			if (CAS.TranslationExists(NPCNLocalCategory, NPCNLocalHandle))
			{
				xFontUsed = CAS.GetAppropriateFont(NPCNLocalCategory, NPCNLocalHandle, FontManager.FontType.Bold8Spacing1);
			}
			int iNameWidth = (int)xFontUsed.MeasureString(txName).X;
			Vector2 txtButtonLocation = Utility.Vector2_ToInts(new Vector2(v2Center.X - iNameWidth / 2 - 10, v2Center.Y + (iPNGHeight - v2PositionOffset.Y) + 5));

			if (iAppearCounter <= -1)
			{
				GUI.RenderBoxTypeD(spriteBatch, delRender.fAlpha, recBox);
				GUI.RenderBoxTypeE(spriteBatch, delRender.fAlpha, recPNGBox);

				spriteBatch.Draw(xNotice, new Vector2(recBox.Center.X, recBox.Top + 1), null, Color.White * delRender.fAlpha, 0f, Utility.PointToVector2(xNotice), 1f, SpriteEffects.None, 0f);

				int iFrame = 0;
				int iBreakWidth = 54;

				float fExtraAlphaToBeUsed = 0f;

				int iBreakHeight = 38;

				if (iState == 0)
				{
					// Loops frames 22 to 30 of the shake sheet, one frame per 4 updates; iCounter
					// 40 gives 10 % 9 + 22 = frame 23, source x 506.
					iFrame = (iCounter / 4) % 9 + 22;
					spriteBatch.Draw(txEggShake, v2Center, new Rectangle(iFrame * 22, 0, 22, 27), Color.White * delRender.fAlpha, 0f, new Vector2(11, 14), 1f, SpriteEffects.None, 0f);
				}
				else if (iState == 1)
				{
					// Frames hold at 13; the NPC is drawn between the back and front shell layers
					// so it shows inside the breaking egg.
					iFrame = MathHelper.Min(13, iCounter / 4);
					spriteBatch.Draw(txEggBreakBack, v2Center, new Rectangle(iFrame * iBreakWidth, 0, iBreakWidth, iBreakHeight), Color.White * delRender.fAlpha, 0f, new Vector2(28, 27), 1f, SpriteEffects.None, 0f);
					xCurrentNPCAnimation.Render(spriteBatch);
					spriteBatch.Draw(txEggBreak, v2Center, new Rectangle(iFrame * iBreakWidth, 0, iBreakWidth, iBreakHeight), Color.White * delRender.fAlpha, 0f, new Vector2(28, 27), 1f, SpriteEffects.None, 0f);

					if (iFrame >= 2)
					{
						// The NPC grows from half to full size and opacity between frames 2 and 5
						// (frame 2 gives 0.625); the name plate shares that opacity, so it is
						// hidden for frames 0 and 1.
						xCurrentNPCAnimation.fScale = MathHelper.Min(1, (iFrame - 1) / 4f) * 0.5f + 0.5f;
						xCurrentNPCAnimation.fAlpha = xCurrentNPCAnimation.fScale;
						fExtraAlphaToBeUsed = xCurrentNPCAnimation.fAlpha;
					}
				}
				else if (iState == 2)
				{
					fExtraAlphaToBeUsed = 1f;
					iFrame = 13;
					// The front shell fades from full at iCounter 0 to zero at iCounter 30.
					float fDeltaForAlpha = 1 - (iCounter / 30f);
					xCurrentNPCAnimation.Render(spriteBatch);
					spriteBatch.Draw(txEggBreak, v2Center, new Rectangle(iFrame * iBreakWidth, 0, iBreakWidth, iBreakHeight), Color.White * delRender.fAlpha * fDeltaForAlpha, 0f, new Vector2(28, 27), 1f, SpriteEffects.None, 0f);
					// From now on the NPC follows the popup's opacity, so it fades out with it
					// when closing.
					xCurrentNPCAnimation.fAlpha = delRender.fAlpha;
				}

				GUI.RenderHorizontalBoxTypeA(spriteBatch, delRender.fAlpha * fExtraAlphaToBeUsed, txtButtonLocation, iNameWidth + 10 + 10);

				Program.game._RenderMaster_RenderTextWithOutline(xFontUsed, txName, txtButtonLocation + new Vector2(10 + iNameWidth / 2 + 1, 13), Utility.Vector2_ToInts(xFontUsed.MeasureString(txName) / 2f), 1f, new Color(255, 234, 214) * delRender.fAlpha * fExtraAlphaToBeUsed, new Color(31, 16, 7) * delRender.fAlpha * fExtraAlphaToBeUsed * 0.30f, false);
			}
			// The flash overlay's opacity is 0.1 to 0.3 during the fade-in, then drops from 0.9 by
			// 0.1 per update.
			if (iAppearCounter > -10)
			{
				float fDeltaDelta = 0f;

				if (iAppearCounter >= 0)
				{
					fDeltaDelta = iAppearCounter / 10f;
				}
				else
				{
					fDeltaDelta = 1f - (-iAppearCounter / 10f);
				}

				// Restarts the batch with the RenderAsWhite effect and afterwards restarts it
				// without one, so Render expects an open batch and leaves one open.
				spriteBatch.End();
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["RenderAsWhite"].xEffect);

				// The overlay grows by a quarter of its size times (1 - iAppearCounter / 10),
				// centered; a 134-wide box at -5 gains 50 pixels, 25 per side.
				int iExtraWidth = (int)(recBox.Width * 0.25f * (1 - iAppearCounter / 10f));
				recBox.X -= iExtraWidth / 2;
				recBox.Width += iExtraWidth;

				int iExtraHeight = (int)(recBox.Height * 0.25f * (1 - iAppearCounter / 10f));
				recBox.Y -= iExtraHeight / 2;
				recBox.Height += iExtraHeight;

				GUI.RenderBoxTypeD(spriteBatch, fDeltaDelta, recBox);
				GUI.RenderHorizontalBoxTypeA(spriteBatch, fDeltaDelta, txtButtonLocation, iNameWidth + 10 + 10);

				spriteBatch.End();
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
			}
		}

		public override void OnAdd()
		{
			delRender = new DelegateRenderComponent(Render);
			Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);

			xCurrentNPCAnimation = NPCCodex.GetNPCDefaultAnimation(enNPC, CAS.RegionContent);
			xCurrentNPCAnimation.xCamera = new Camera();

			delRender.fAlpha = 0f;
			iAppearCounter = 1;
			Program.game.xStolenInput = this;

			xCurrentNPCAnimation.fAlpha = 0f;

			// NPC types not listed below use the Chicken egg textures.
			string NPCType = "Chicken";

			if (enNPC == NPCCodex.NPCTypes.Chicken)
			{
				NPCType = "Chicken";
			}
			else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_MiniChicken)
			{
				NPCType = "Chick";
			}
			else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers)
			{
				NPCType = "Fluffy";
			}
			else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_TalentLood)
			{
				NPCType = "LoodTalent";
			}
			else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_TreasureLood)
			{
				NPCType = "LoodItem";
			}
			else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_HealthLood)
			{
				NPCType = "LoodHealth";
			}
			else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_GoldenLood)
			{
				NPCType = "LoodGold";
			}
			else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_PinLood)
			{
				NPCType = "LoodPin";
			}

			txEggBreakBack = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/FarmEgg/" + NPCType + "/BreakBehind");
			txEggBreak = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/FarmEgg/" + NPCType + "/Break");
			txEggShake = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/FarmEgg/" + NPCType + "/Shake");

			// Players stay hidden while the popup shows; they are faded back in only after the
			// last queued popup closes.
			foreach (PlayerView xView in Program.game.dixPlayers.Values)
			{
				xView.xEntity.xRenderComponent.fAlpha = 0f;
			}
		}

		public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
		{
			// Input is ignored until the fade-in ends and once closing has started.
			if (iClosingCounter > 0 || iAppearCounter > -1)
			{
				return;
			}

			if (xMenuInput.Action.bPressed || xMenuInput.MenuButton.bPressed)
			{
				if (iState == 0)
				{
					// Resetting iCounter starts the break at frame 0, and the next Update,
					// counting to 1, plays its cue.
					iState = 1;
					iCounter = 0;
				}
				else if (iState == 1)
				{
					//Dont do anything
				}
				else if (iState == 2)
				{
					iClosingCounter = 1;
				}
			}
		}

		public override void Update()
		{
			xCurrentNPCAnimation.Update();

			iCounter++;
			if (iState == 0)
			{
				// The cue plays at iCounter 1, 25, 49 and so on; at 148 (six 24-update loops plus
				// 4) the egg breaks by itself.
				if (iCounter % 24 == 1)
				{
					Program.game.xSoundSystem.PlayInterfaceCue("EggHatching");
				}
				if (iCounter == 6 * 24 + 4)
				{
					iState = 1;
					iCounter = 0;
				}
			}
			else if (iState == 1)
			{
				if (iCounter == 1)
				{
					Program.game.xSoundSystem.PlayInterfaceCue("EggHatches");
				}
				if (iCounter >= 60)
				{
					iState = 2;
					iCounter = 0;
				}
			}

			if (iClosingCounter > 0)
			{
				iClosingCounter++;
				// Starting from 1, the first Update gives 0.8 and the opacity reaches zero at 10.
				delRender.fAlpha = 1f - iClosingCounter / 10f;

				if (iClosingCounter >= 10)
				{
					bToBeDestroyed = true;
					delRender.Unregister();
					if (Program.game.xStolenInput == this)
					{
						Program.game.xStolenInput = null;
					}

					// Queued notices are shown one after another; the players reappear only once
					// the queue is empty.
					if (Program.game.xHUD.lenNPCPresentationsPending.Count > 0)
					{
						Program.game._RogueLike_ShowNewNPCNotice(Program.game.xHUD.lenNPCPresentationsPending[0]);
						Program.game.xHUD.lenNPCPresentationsPending.RemoveAt(0);
					}
					else
					{
						foreach (PlayerView xView in Program.game.dixPlayers.Values)
						{
							Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xView.xEntity.xRenderComponent, 30, 1f, 0f, 0), true);
						}

						if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers)
						{
							Program.game._Dialogue_EnterWorldDialogue("Cutscene_DragonEggHatching02", false, "");
						}
						else
						{
							Bagmen.ArcadiaBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
							if (xBagman != null)
							{
								xBagman.CheckForWaitingTrunkTip();
							}
						}
					}
				}
			}

			// From 1, three updates set opacity to 0.5, 0.75 and 1, with sounds on the first,
			// before the counter turns to -1.
			if (iAppearCounter > 0)
			{
				if (iAppearCounter == 1)
				{
					Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Itempickup");
					Program.GetTheGame().xSoundSystem.PlayInterfaceCue("NPCWindow");
				}
				foreach (PlayerView xView in Program.game.dixPlayers.Values)
				{
					xView.xEntity.xRenderComponent.fAlpha = 0f;
				}
				iAppearCounter++;
				delRender.fAlpha = iAppearCounter / 4f;
				if (iAppearCounter >= 4)
				{
					iAppearCounter = -1;
				}
			}
			else if (iAppearCounter < 0)
			{
				iAppearCounter--;
			}
		}
	}
}
