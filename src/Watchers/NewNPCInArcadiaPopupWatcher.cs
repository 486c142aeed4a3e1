/*
 * Shows a modal popup announcing a new NPC or pet in town, with its default animation and name,
 * until the player presses a button. OnAdd registers Render as a GUI render delegate and takes
 * over input; Update fades the popup in through iAppearCounter, and a press in ProcessInput starts
 * iClosingCounter, which fades it out. After closing, the next queued NPC notice is shown, or else
 * the players fade back in and the bagman trunk tip is checked.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
	public class NewNPCInArcadiaPopupWatcher : Watcher, ICanHazInput
	{
		public DelegateRenderComponent delRender;
		public NPCCodex.NPCTypes enNPC;
		public AnimatedRenderComponent xCurrentNPCAnimation;

		public int iClosingCounter;
		/// <summary>
		/// Starts at 1, counts up to 4 during the fade-in, then becomes -1 and keeps counting down;
		/// content draws from -1 on and the flash overlay until -10.
		/// </summary>
		public int iAppearCounter;

		public NewNPCInArcadiaPopupWatcher(NPCCodex.NPCTypes enNPC)
		{
			this.enNPC = enNPC;
		}

		public void Render(SpriteBatch spriteBatch)
		{
			Vector2 v2Center = new Vector2(320f, 180f);
			LibraryTextAsTexture xNotice = RenderMaster.xLocalizedTextures.txArcadeMode_ArcadiaHUD_NewFriendInTown;
			// Enum values 10000 to 10018 get the new-pet banner instead of the new-friend banner.
			if ((int)enNPC >= 10000 && (int)enNPC <= 10018)
			{
				xNotice = RenderMaster.xLocalizedTextures.txArcadeMode_ArcadiaHUD_NewPetInTown;
			}

			int iBoxWidth = Math.Max(110, xNotice.recActualRenderSpace.Width) + 24;
			int iPNGHeight = xCurrentNPCAnimation.dixAnimations[0].iCellRenderHeight;
			int iPNGWidth = xCurrentNPCAnimation.dixAnimations[0].iCellRenderWidth;
			Vector2 v2PositionOffset = xCurrentNPCAnimation.dixAnimations[0].v2PositionOffset;
			int deltaY = 0;
			// Short sprites are padded to 40 with the layout moved up by half the padding; a
			// 30-high cell pads by 10, so offset.Y grows by 5 and the center goes to 175.
			if (iPNGHeight < 40)
			{
				v2PositionOffset.Y += (40 - iPNGHeight) / 2;
				deltaY = (40 - iPNGHeight) / 2;
				iPNGHeight = 40;
			}
			if (iPNGWidth < 30)
			{
				iPNGWidth = 30;
			}
			v2Center.Y -= deltaY;

			xCurrentNPCAnimation.xTransform.v2Pos = v2Center;

			// The frame starts 10 pixels above the sprite and is 29 pixels taller, leaving room
			// for the banner.
			Rectangle recBox = new Rectangle((int)v2Center.X - iBoxWidth / 2, (int)v2Center.Y - (int)v2PositionOffset.Y - 10, iBoxWidth, iPNGHeight + 10 + 19);
			Rectangle recPNGBox = new Rectangle((int)v2Center.X - iPNGWidth / 2 - 3, (int)v2Center.Y - (int)v2PositionOffset.Y - 2, iPNGWidth + 6, iPNGHeight + 5);

			string NPCNLocalHandle = NPCCodex.GetNPCNameHandle(enNPC);
			string NPCNLocalCategory = "NPCNames";
			// Handles containing "_Name" are read from the Enemies text category, all others from
			// NPCNames.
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
			// Name plate top-left: centered with 10 pixels of side padding, 5 pixels below the
			// sprite area.
			Vector2 txtButtonLocation = Utility.Vector2_ToInts(new Vector2(v2Center.X - iNameWidth / 2 - 10, v2Center.Y + (iPNGHeight - v2PositionOffset.Y) + 5));

			if (iAppearCounter <= -1)
			{
				GUI.RenderBoxTypeD(spriteBatch, delRender.fAlpha, recBox);
				GUI.RenderBoxTypeE(spriteBatch, delRender.fAlpha, recPNGBox);

				GUI.RenderHorizontalBoxTypeA(spriteBatch, delRender.fAlpha, txtButtonLocation, iNameWidth + 10 + 10);
				Program.game._RenderMaster_RenderTextWithOutline(xFontUsed, txName, txtButtonLocation + new Vector2(10 + iNameWidth / 2 + 1, 13), Utility.Vector2_ToInts(xFontUsed.MeasureString(txName) / 2f), 1f, new Color(255, 234, 214) * delRender.fAlpha, new Color(31, 16, 7) * delRender.fAlpha * 0.30f, false);

				spriteBatch.Draw(xNotice, new Vector2(recBox.Center.X, recBox.Top + 1), new Rectangle?(), Color.White * delRender.fAlpha, 0f, Utility.PointToVector2(xNotice), 1f, SpriteEffects.None, 0f);

				// Drawn last, so the NPC sits on top of its frame.
				xCurrentNPCAnimation.Render(spriteBatch);
			}
			// Flash overlay: opacity 0.1 to 0.3 during the fade-in, then falling from 0.9 by 0.1
			// per update.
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

				// The batch is restarted with the RenderAsWhite effect and then without one, so
				// Render expects an open batch and leaves one open.
				spriteBatch.End();
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["RenderAsWhite"].xEffect);

				// Enlarged, centered, by a quarter of its size times (1 - iAppearCounter / 10); at
				// -5 a 134-wide box gains 50 pixels.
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
			// Routes input to ProcessInput until Update clears it when closing ends.
			Program.game.xStolenInput = this;

			foreach (PlayerView xView in Program.game.dixPlayers.Values)
			{
				xView.xEntity.xRenderComponent.fAlpha = 0f;
			}
		}

		public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
		{
			// Presses count only after the fade-in and before closing starts.
			if (iClosingCounter > 0 || iAppearCounter > -1)
			{
				return;
			}

			if (xMenuInput.Action.bPressed || xMenuInput.MenuButton.bPressed)
			{
				iClosingCounter = 1;
			}
		}

		public override void Update()
		{
			xCurrentNPCAnimation.Update();

			if (iClosingCounter > 0)
			{
				iClosingCounter++;
				// The first closing Update gives 0.8; at 10 the popup is removed.
				delRender.fAlpha = 1f - iClosingCounter / 10f;
				if (iClosingCounter >= 10)
				{
					bToBeDestroyed = true;
					delRender.Unregister();
					if (Program.game.xStolenInput == this)
					{
						Program.game.xStolenInput = null;
					}
					// Queued notices are shown in order; players reappear only once the queue is
					// empty.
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

						Bagmen.ArcadiaBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
						if (xBagman != null)
						{
							xBagman.CheckForWaitingTrunkTip();
						}
					}
				}
			}

			// From 1, three updates set opacity to 0.5, 0.75 and 1, then the counter turns to -1.
			if (iAppearCounter > 0)
			{
				if (iAppearCounter == 1)
				{
					Program.GetTheGame().xSoundSystem.PlayInterfaceCue("NPCWindow");
					Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Itempickup");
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

			// The NPC's opacity follows the popup's, so it fades in and out with it.
			xCurrentNPCAnimation.fAlpha = delRender.fAlpha;
		}
	}
}
