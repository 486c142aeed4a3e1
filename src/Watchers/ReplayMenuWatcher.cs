/*
 * Draws a replay menu on the absolute GUI layer in one of two modes. The pause version offers
 * Continue and Exit, while the game-over version shows an end title and, after a floor desync, an
 * explanation. ProcessInput either closes the menu or leaves the replay: a non-client leaves at
 * once, while a client calls WannaExit to send a network vote. Update re-checks the vote set every
 * 30 ticks and, when the true role is Server, exits once more than half the saved players want
 * out. OnAdd registers Render, OnRemove unregisters it, and callers also clear
 * Program.game.xReplayMenu.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using SoG;

namespace Watchers
{
	public class ReplayMenuWatcher : Watcher, ICanHazInput_ReleaseOnZone
	{
		/// <summary>
		/// 0 is Continue and 1 is Exit. With only two entries, Up or Down toggles between them.
		/// </summary>
		public int iSelection = 0;
		/// <summary>
		/// Advanced in Update and used for the fade-in, so the backdrop reaches 0.3 opacity after
		/// 10 ticks (0.15 after 5).
		/// </summary>
		int iCounter = 0;

		public DelegateRenderComponent delRender;

		/// <summary>
		/// Chosen at construction, this picks both the layout in Render and the input path in
		/// ProcessInput.
		/// </summary>
		public bool bGameOverVersion = false;
		public bool bCausedByFloorDesync = false;

		public ReplayMenuWatcher(bool bGameOverVersion = false)
		{
			this.bGameOverVersion = bGameOverVersion;
		}
		public override void OnAdd()
		{
			delRender = new DelegateRenderComponent(Render);
			Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(delRender, false);
		}
		public void Render(SpriteBatch spriteBatch)
		{
			if (bGameOverVersion == false)
			{
				float fOpacity = MathHelper.Min(0.3f, (iCounter) / 10f * 0.3f);
				// Coordinates are in a 640x360 screen space, with titles and text centered on x =
				// 320.
				spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, 360), Color.Black * fOpacity);
				spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_Replay_PauseMenuTitle, new Vector2(320, 145),
					null, Color.White, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_Replay_PauseMenuTitle), 
					1f, SpriteEffects.None, 0);
				{
					SpriteFont xGraphicalText = CAS.GetAppropriateFont("Menus", "ArcadeMode_ReplayContinue", FontManager.FontType.Verdana12);
					string sText = CAS.GetLibraryText("Menus", "ArcadeMode_ReplayContinue");
					Color clr = iSelection == 0 ? Color.White : Color.Gray;
					Program.game._RenderMaster_RenderTextWithOutline(xGraphicalText, sText, new Vector2(320, 191), Utility.Vector2_ToInts(xGraphicalText.MeasureString(sText) / 2), 1f, clr, Color.Black * 0.3f, false);
				}
				{
					SpriteFont xGraphicalText = CAS.GetAppropriateFont("Menus", "ArcadeMode_ReplayContinue", FontManager.FontType.Verdana12);
					string sText = CAS.GetLibraryText("Menus", "ArcadeMode_ReplayExit");
					Color clr = iSelection == 1 ? Color.White : Color.Gray;
					Program.game._RenderMaster_RenderTextWithOutline(xGraphicalText, sText, new Vector2(320, 221), Utility.Vector2_ToInts(xGraphicalText.MeasureString(sText) / 2), 1f, clr, Color.Black * 0.3f, false);
				}
			}
			else
			{
				float fOpacity = MathHelper.Min(0.3f, (iCounter) / 10f * 0.3f);
				spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, 360), Color.Black * fOpacity);
				spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_Replay_ReplayOverTitle, new Vector2(320, 180),
					null, Color.White, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_Replay_ReplayOverTitle), 
					1f, SpriteEffects.None, 0);
				if (bCausedByFloorDesync == true)
				{
					SpriteFont xGraphicalText = CAS.GetAppropriateFont("Menus", "ArcadeMode_ReplayEnded_Desync", FontManager.FontType.Bold8Spacing1);
					string sText = CAS.GetLibraryText("Menus", "ArcadeMode_ReplayEnded_Desync");
					// The desync text is cut to 260 px, centered horizontally and top-aligned at y
					// = 225.
					sText = Utility.String_CutToSize(sText, 260, xGraphicalText);
					Color clr = Color.White;
					Program.game._RenderMaster_RenderTextWithOutline(xGraphicalText, sText, new Vector2(320, 225), Utility.Vector2_ToInts(new Vector2(xGraphicalText.MeasureString(sText).X / 2, 0)), 1f, clr, Color.Black * 0.3f, false);
				}
			}
		}
		public void WannaExit()
		{
			// A player who has already voted returns here, so no duplicate vote message is sent.
			if (CAS.RogueLikeSession.hbyPlayersWannaQuitReplay.Contains(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer) == true)
				return;
			Game1 program = Program.game;
			NetworkHelperInterface.NetworkRole enRole = program.xNetworkInfo.enReplayOverride_TrueRole;
			if (enRole == NetworkHelperInterface.NetworkRole.Server)
			{
				CAS.RogueLikeSession.hbyPlayersWannaQuitReplay.Add(0);
				// Example: 2 of 3 saved players gives 0.67 and exits, while 1 of 2 gives exactly
				// 0.5 and does not.
				float fPropWannaExit = CAS.RogueLikeSession.hbyPlayersWannaQuitReplay.Count / (float)(program.xNetworkInfo.dixReplayOverride_SavedPlayers.Count);
				if (fPropWannaExit > 0.5f)
				{
					program._RogueLike_ExitReplay();
					return;
				}
			}
			// The bytes written after the message header must match the layout its reader expects.
			OutMessage xMsg = program._Network_CreateMessage((NetworkMessageType)(byte)254, true);
			xMsg.Write((byte)255);
			xMsg.Write((byte)43);
			xMsg.Write(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
			xMsg.Write((byte)0);

			program._Network_SendMessage(xMsg, SequenceChannel.StateStuff_4);
		}
		public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
		{
			if (bGameOverVersion == false)
			{
				// Menu or Back closes the menu just like choosing Continue.
				if (xMenuInput.MenuButton.bPressed || xMenuInput.MenuBack.bPressed)
				{
					this.OnRemove();
					Program.game.xReplayMenu = null;
					return;
				}
				else if (xMenuInput.Action.bPressed)
				{
					if (iSelection == 0)
					{
						this.OnRemove();
						Program.game.xReplayMenu = null;
						return;
					}
					else if (iSelection == 1)
					{
						// After a disconnect during the replay, Exit restores the saved session,
						// shuts down the network and quits, with no vote.
						if (CAS.RogueLikeSession.bDisconnectedDuringReplay == true)
						{
							Program.game.xReplayMenu = null;
							this.OnRemove();
							Program.game._RogueLike_Replays_RestoreSessionFromReplay();
							Program.game._Network_ShutDown();
							Program.game._State_QuitSession();
						}
						else
						{

							NetworkHelperInterface.NetworkRole enRole = Program.game.xNetworkInfo.enReplayOverride_TrueRole;
							// In the pause version the host (or a player alone) leaves immediately
							// without waiting for a vote.
							if (enRole != NetworkHelperInterface.NetworkRole.Client)
							{
								Program.game._RogueLike_ExitReplay();
							}
							else
							{
								WannaExit();
								this.OnRemove();
								Program.game.xReplayMenu = null;
							}
						}
					}
				}
				if (xMenuInput.Up.bPressed || xMenuInput.Down.bPressed)
					iSelection = iSelection == 0 ? 1 : 0;
			}
			else if (xMenuInput.MenuButton.bPressed || xMenuInput.MenuBack.bPressed || xMenuInput.Action.bPressed)
			{
				// In the game-over version any of the three buttons leaves. xStolenInput is
				// cleared on the disconnect and non-client paths, but not when a client only
				// votes.
				if (CAS.RogueLikeSession.bDisconnectedDuringReplay == true)
				{
					Game1 program = Program.game;
					program.xStolenInput = null;
					program._RogueLike_Replays_RestoreSessionFromReplay();
					program._Network_ShutDown();
					program._State_QuitSession();
					return;
				}
				else
				{
					Game1 program = Program.game;
					NetworkHelperInterface.NetworkRole enRole = program.xNetworkInfo.enReplayOverride_TrueRole;
					if (enRole != NetworkHelperInterface.NetworkRole.Client)
					{
					
						program._RogueLike_ExitReplay();
						program.xStolenInput = null;
					}
					else
					{
						WannaExit();
					}
				}
			}
		}
		/// <summary>
		/// This only unregisters the renderer; callers clear xReplayMenu themselves.
		/// </summary>
		public override void OnRemove()
		{
			if(delRender != null)
				delRender.Unregister();
		}
		public override void Update()
		{
			iCounter++;
			// Runs once every 30 ticks, and only while the local player is in the vote set.
			if (iCounter % 30 == 0)
			{
				if (CAS.RogueLikeSession.hbyPlayersWannaQuitReplay.Contains(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer) == true)
				{
					Game1 program = Program.game;
					NetworkHelperInterface.NetworkRole enRole = program.xNetworkInfo.enReplayOverride_TrueRole;
					if (enRole == NetworkHelperInterface.NetworkRole.Server)
					{
						CAS.RogueLikeSession.hbyPlayersWannaQuitReplay.Add(0);
						float fPropWannaExit = CAS.RogueLikeSession.hbyPlayersWannaQuitReplay.Count / (float)(program.xNetworkInfo.dixReplayOverride_SavedPlayers.Count);
						if (fPropWannaExit > 0.5f)
						{
							program._RogueLike_ExitReplay();
						}
					}
				}
			}
		}
	}
}
