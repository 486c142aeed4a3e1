/*
 * Runs a timed festival fishing contest between every player in the game and two named NPCs.
 * Per-actor state, float sprites, queued catches and catch counts live in parallel dictionaries
 * keyed by actor. Instruction 0 seeds those dictionaries and starts the contest, and each Update
 * then steps every actor through casting, float drop, waiting and catch animation. While the
 * contest runs, Update also scripts NPC bites on fixed ticks until tick 3000. Local player actions
 * send numbered network instructions, OnInstruction routes other players' ones to the Remote*
 * methods, and the server relays them on.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;

namespace Bagmen
{
	public class FestivalFishingGameBagman : Bagman
	{
		/// <summary>
		/// Reports the actor with the highest count through xActor, and returns true only when no
		/// other actor shares that count. Any count of zero or more beats the starting -1. With
		/// {A:3, B:5, C:5} it gives B and false; with {A:2, B:2, C:4} the later higher count clears
		/// the tie flag, giving C and true. An empty dictionary gives null and true.
		/// </summary>
		public bool GetWinner(out WorldActor xActor)
		{
			int iBest = -1;
			xActor = null;
			bool bTie = false;
			foreach (KeyValuePair<WorldActor, int> keyValuePair in this.dxiCaughtFishies)
			{
				if (keyValuePair.Value > iBest)
				{
					iBest = keyValuePair.Value;
					xActor = keyValuePair.Key;
					bTie = false;
				}
				else if (keyValuePair.Value == iBest)
				{
					bTie = true;
				}
			}
			return !bTie;
		}

		/// <summary>
		/// Registered as a GUI render delegate in OnAdd; it draws a fishing line, one pixel per
		/// point, from each actor's float to its rod tip. A float at Vector2.Zero counts as not
		/// cast, so no line is drawn for it.
		/// </summary>
		public void Render(SpriteBatch spriteBatch)
		{
			foreach (KeyValuePair<WorldActor, StateAndCounter> keyValuePair in this.dxxFishingStates)
			{
				if (keyValuePair.Key is PlayerEntity)
				{
					PlayerEntity playerEntity = keyValuePair.Key as PlayerEntity;
					SortedAnimated sortedAnimated = this.dxxFloats[keyValuePair.Key];
					// Players need a rod tip offset for their current animation and rendered
					// frame; if the table has no entry for either, the line is skipped for that
					// frame.
					if (sortedAnimated.xTransform.v2Pos != Vector2.Zero && FishingPlate.ddiv2LineOffset.ContainsKey(playerEntity.xRenderComponent.iActiveAnimation) && FishingPlate.ddiv2LineOffset[playerEntity.xRenderComponent.iActiveAnimation].Count > playerEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame)
					{
						// The line starts at the float plus (1, -3) and ends at the rounded player
						// position, shifted by -1 on X, plus the table offset.
						List<Vector2> lv2Line = Utility.BresenhamLine((int)sortedAnimated.xTransform.v2Pos.X + 1, (int)sortedAnimated.xTransform.v2Pos.Y - 3, (int)Math.Round(playerEntity.xTransform.v2Pos.X) - 1 + (int)FishingPlate.ddiv2LineOffset[playerEntity.xRenderComponent.iActiveAnimation][playerEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame].X, (int)Math.Round(playerEntity.xTransform.v2Pos.Y) + (int)FishingPlate.ddiv2LineOffset[playerEntity.xRenderComponent.iActiveAnimation][playerEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame].Y);
						// Very short lines are not drawn, and this also keeps iHalf at 2 or more
						// so the divisions below never divide by zero.
						if (lv2Line.Count >= 5)
						{
							float fAlpha = 1f;
							int iHalf = lv2Line.Count / 2;
							for (int i = 0; i < lv2Line.Count; i++)
							{
								if (i < iHalf)
								{
									// Alpha fades from 0.3 at the float to 0 at the midpoint, then
									// rises again toward the rod. With 10 points iHalf is 5: point
									// 0 gets 0.3, point 5 gets 0, and point 9 gets 0.24.
									fAlpha = 0.3f * (1f - i / (float)iHalf);
								}
								else
								{
									fAlpha = 0.3f * ((i - iHalf) / (float)iHalf);
								}
								spriteBatch.Draw(RenderMaster.txNoTex, lv2Line[i] - Program.game.xCamera.v2TopLeft, null, Color.Azure * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
							}
						}
					}
				}
				else if (keyValuePair.Key is NPC)
				{
					SortedAnimated sortedAnimated2 = this.dxxFloats[keyValuePair.Key];
					if (!(sortedAnimated2.xTransform.v2Pos == Vector2.Zero))
					{
						// NPC rod tips use fixed offsets from the NPC position, with Polarn one
						// pixel different on each axis; Update uses the same offsets when dropping
						// the float.
						Vector2 v2RodTip = Vector2.Zero;
						if ((keyValuePair.Key as NPC).enType == NPCCodex.NPCTypes.Main_Polarn)
						{
							v2RodTip = keyValuePair.Key.xTransform.v2Pos + new Vector2(15f, -31f);
						}
						else
						{
							v2RodTip = keyValuePair.Key.xTransform.v2Pos + new Vector2(16f, -30f);
						}
						List<Vector2> lv2Line2 = Utility.BresenhamLine((int)sortedAnimated2.xTransform.v2Pos.X + 1, (int)sortedAnimated2.xTransform.v2Pos.Y - 3, (int)v2RodTip.X, (int)v2RodTip.Y);
						if (lv2Line2.Count >= 5)
						{
							float fAlpha = 1f;
							int iHalf = lv2Line2.Count / 2;
							for (int j = 0; j < lv2Line2.Count; j++)
							{
								if (j < iHalf)
								{
									fAlpha = 0.3f * (1f - j / (float)iHalf);
								}
								else
								{
									fAlpha = 0.3f * ((j - iHalf) / (float)iHalf);
								}
								spriteBatch.Draw(RenderMaster.txNoTex, lv2Line2[j] - Program.game.xCamera.v2TopLeft, null, Color.Azure * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds ten fish entries of equal weight 10 and creates a FishingPlate with an empty
		/// rectangle, which drives the local player's fishing and supplies GetRandomDrop for the
		/// NPC catches. The plate is linked back to this object, given ID 30000 and kept off the
		/// network, and Render is then registered for drawing.
		/// </summary>
		public override void OnAdd()
		{
			FishingPlate.FishChance[] chanceArray = new FishingPlate.FishChance[]
			{
				new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_FishieGreen, ItemCodex.ItemTypes._Misc_Fish_FishieGreen),
				new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Crabby, ItemCodex.ItemTypes._Misc_Fish_Crabby),
				new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_SeaHorse, ItemCodex.ItemTypes._Misc_Fish_SeaHorse),
				new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Clam, ItemCodex.ItemTypes._Misc_Fish_Clam),
				new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Fishstick, ItemCodex.ItemTypes._Misc_Fish_Fishstick),
				new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Ghostfish, ItemCodex.ItemTypes._Misc_Fish_Ghostfish),
				new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Salmon, ItemCodex.ItemTypes._Misc_Fish_Salmon),
				new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Shrimp, ItemCodex.ItemTypes._Misc_Fish_Shrimp),
				new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Vampirefish, ItemCodex.ItemTypes._Misc_Fish_Vampirefish),
				new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Fishie, ItemCodex.ItemTypes._Misc_Fish_Fishie)
			};
			this.xFakePlateMaster = new FishingPlate();
			this.xFakePlateMaster.SetInfo(Rectangle.Empty, 3, chanceArray);
			this.xFakePlateMaster.xFestivalFishingBagman = this;
			this.xFakePlateMaster.iID = 30000;
			this.xFakePlateMaster.DisableNetwork();
			this.xRC = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(this.Render));
			Program.game.xRenderMaster.RegisterGUIRenderComponent(this.xRC);
		}

		/// <summary>
		/// Puts a chat bubble over Haddock's transform. It must run before Update or HaddockSays,
		/// because both use xChatBubbleHaddock without a null check.
		/// </summary>
		public void CreateChatBubbles()
		{
			this.xChatBubbleHaddock = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Haddock].xTransform, "Let's go!");
			Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(this.xChatBubbleHaddock, true);
			this.xChatBubbleHaddock.xBubble.iPopupTimer = 180;
			this.xChatBubbleHaddock.xBubble.iDisplayTimer = 0;
		}

		/// <summary>
		/// Actors outside the contest read as 0 instead of throwing.
		/// </summary>
		public int TryGetFishCount(WorldActor xActor)
		{
			if (this.dxiCaughtFishies.ContainsKey(xActor))
			{
				return this.dxiCaughtFishies[xActor];
			}
			return 0;
		}

		/// <summary>
		/// Shows the bite on the local float (animation 3), moves the player to state 4 and tells
		/// the others with instruction 2. Like the other Local* methods, it relies on instruction 0
		/// having added the local entity to the dictionaries.
		/// </summary>
		public void LocalBite()
		{
			PlayerEntity xEntity = CAS.LocalPlayer.xEntity;
			SortedAnimated sortedAnimated = this.dxxFloats[xEntity];
			sortedAnimated.xRenderComponent.AsAnimated().SwitchAnimation(3);
			this.dxxFishingStates[xEntity].ChangeState(4, true);
			this.SendNetworkInstruction(true, 2, new float[]
			{
                CAS.LocalPlayer.xEntity.byPlayerNumberOnServer
            });
		}

		/// <summary>
		/// Only broadcasts instruction 3; the local hooked-fish animation is not played here.
		/// </summary>
		public void LocalHookedFish()
		{
			this.SendNetworkInstruction(true, 3, new float[]
			{
                CAS.LocalPlayer.xEntity.byPlayerNumberOnServer
            });
		}

		/// <summary>
		/// Plays the losing animation for the facing direction and returns the player to state 1,
		/// so Update waits for the next cast. Zeroing the float hides it and stops Render from
		/// drawing its line.
		/// </summary>
		public void LocalLoseFish()
		{
			PlayerEntity xEntity = CAS.LocalPlayer.xEntity;
			xEntity.xRenderComponent.SwitchAnimation((ushort)(xEntity.byAnimationDirection == 1 ? 2044 : 2045), Animation.CancelOptions.IgnoreIfPlaying);
			this.dxxFishingStates[xEntity].ChangeState(1, true);
			SortedAnimated sortedAnimated = this.dxxFloats[xEntity];
			sortedAnimated.xRenderComponent.xTransform.v2Pos = Vector2.Zero;
			this.SendNetworkInstruction(true, 4, new float[]
			{
                CAS.LocalPlayer.xEntity.byPlayerNumberOnServer
            });
		}

		/// <summary>
		/// Queues the caught item for the state-10 spawn in Update, counts the fish and sends
		/// instruction 5. The item type travels as a float and is rebuilt with an int cast in
		/// OnInstruction.
		/// </summary>
		public void LocalGetFish(ItemCodex.ItemTypes enItem)
		{
			PlayerEntity xEntity = CAS.LocalPlayer.xEntity;
			this.dxenQueuedBait[xEntity] = enItem;
			xEntity.xRenderComponent.SwitchAnimation((ushort)(xEntity.byAnimationDirection == 1 ? 2042 : 2043), Animation.CancelOptions.IgnoreIfPlaying);
			this.dxxFishingStates[xEntity].ChangeState(10, true);
			this.dxiCaughtFishies[xEntity]++;
			this.SendNetworkInstruction(true, 5, new float[]
			{
                CAS.LocalPlayer.xEntity.byPlayerNumberOnServer,
				(float)enItem
			});
		}

		/// <summary>
		/// Mirrors LocalBite for another player and also plays bite animation 2012 plus the facing
		/// direction. An unknown player number is ignored. Only the server re-sends instruction 2,
		/// so clients hear about each other through it.
		/// </summary>
		public void RemoteBite(byte byOwner)
		{
			PlayerView playerView = Program.game._Player_GetPlayerViewByNumber(byOwner, true);
			PlayerEntity playerEntity = null;
			if (playerView != null)
			{
				playerEntity = playerView.xEntity;
			}
			else
			{
				return;
			}
			SortedAnimated sortedAnimated = this.dxxFloats[playerEntity];
			sortedAnimated.xRenderComponent.AsAnimated().SwitchAnimation(3);
			this.dxxFishingStates[playerEntity].ChangeState(4, true);
			playerEntity.xRenderComponent.SwitchAnimation((ushort)(2012 + playerEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				this.SendNetworkInstruction(true, 2, new float[]
				{
                    byOwner
                });
			}
		}

		/// <summary>
		/// Plays the hooked animation for another player; no fishing state changes here, and the
		/// server relays it as instruction 3.
		/// </summary>
		public void RemoteHookedFish(byte byOwner)
		{
			PlayerView playerView = Program.game._Player_GetPlayerViewByNumber(byOwner, true);
			PlayerEntity playerEntity = null;
			if (playerView != null)
			{
				playerEntity = playerView.xEntity;
			}
			else
			{
				return;
			}
			playerEntity.xRenderComponent.SwitchAnimation((ushort)(2020 + playerEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				this.SendNetworkInstruction(true, 3, new float[]
				{
                    byOwner
                });
			}
		}

		/// <summary>
		/// Same steps as LocalLoseFish for another player, with the server relaying instruction 4.
		/// </summary>
		public void RemoteLoseFish(byte byOwner)
		{
			PlayerView playerView = Program.game._Player_GetPlayerViewByNumber(byOwner, true);
			PlayerEntity playerEntity = null;
			if (playerView != null)
			{
				playerEntity = playerView.xEntity;
			}
			else
			{
				return;
			}
			playerEntity.xRenderComponent.SwitchAnimation((ushort)(playerEntity.byAnimationDirection == 1 ? 2044 : 2045), Animation.CancelOptions.IgnoreIfPlaying);
			this.dxxFishingStates[playerEntity].ChangeState(1, true);
			SortedAnimated sortedAnimated = this.dxxFloats[playerEntity];
			sortedAnimated.xRenderComponent.xTransform.v2Pos = Vector2.Zero;
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				this.SendNetworkInstruction(true, 4, new float[]
				{
                    byOwner
                });
			}
		}

		/// <summary>
		/// Same steps as LocalGetFish for another player; the count must already be seeded, since
		/// ++ on a missing dictionary key throws. The server relays instruction 5.
		/// </summary>
		public void RemoteGetFish(byte byOwner, ItemCodex.ItemTypes enItem)
		{
			PlayerView playerView = Program.game._Player_GetPlayerViewByNumber(byOwner, true);
			PlayerEntity playerEntity = null;
			if (playerView != null)
			{
				playerEntity = playerView.xEntity;
			}
			else
			{
				return;
			}
			this.dxenQueuedBait[playerEntity] = enItem;
			playerEntity.xRenderComponent.SwitchAnimation((ushort)(playerEntity.byAnimationDirection == 1 ? 2042 : 2043), Animation.CancelOptions.IgnoreIfPlaying);
			this.dxxFishingStates[playerEntity].ChangeState(10, true);
			this.dxiCaughtFishies[playerEntity]++;
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				this.SendNetworkInstruction(true, 5, new float[]
				{
                    byOwner,
					(float)enItem
				});
			}
		}

		/// <summary>
		/// NPC bites stay local and are never sent over the network. Both direction branches pick
		/// animation 5102.
		/// </summary>
		public void NPCBite(NPC xPlayer)
		{
			SortedAnimated sortedAnimated = this.dxxFloats[xPlayer];
			sortedAnimated.xRenderComponent.AsAnimated().SwitchAnimation(3);
			this.dxxFishingStates[xPlayer].ChangeState(4, true);
			xPlayer.xRenderComponent.SwitchAnimation((ushort)(xPlayer.byAnimationDirection == 1 ? 5102 : 5102), Animation.CancelOptions.IgnoreIfPlaying);
		}

		/// <summary>
		/// NPC catch matching LocalGetFish, without a network message.
		/// </summary>
		public void NPCGetFish(NPC xPlayer, ItemCodex.ItemTypes enItem)
		{
			this.dxenQueuedBait[xPlayer] = enItem;
			xPlayer.xRenderComponent.SwitchAnimation((ushort)(xPlayer.byAnimationDirection == 1 ? 5104 : 5104), Animation.CancelOptions.IgnoreIfPlaying);
			this.dxxFishingStates[xPlayer].ChangeState(10, true);
			this.dxiCaughtFishies[xPlayer]++;
		}

		/// <summary>
		/// Message text comes from the DialogueSnippets library; the translation flag is set after
		/// RefreshBubble.
		/// </summary>
		public void HaddockSays(string sStringID)
		{
			string libraryText = CAS.GetLibraryText("DialogueSnippets", sStringID);
			bool translated = CAS.TranslationExists("DialogueSnippets", sStringID);
			this.xChatBubbleHaddock.xBubble.sMessage = libraryText;
			this.xChatBubbleHaddock.RefreshBubble();
			this.xChatBubbleHaddock.bTranslated = translated;
		}

		/// <summary>
		/// Advances the Haddock bubble, the flying fish items, the plate and every actor's fishing
		/// state, and then runs the contest clock while iState is 1.
		/// </summary>
		public override void Update()
		{
			this.xChatBubbleHaddock.Update();
			foreach (Item item in this.lxFishedFishies)
			{
				item.UpdatePosition();
			}
			this.xFakePlateMaster.Update();
			foreach (KeyValuePair<WorldActor, StateAndCounter> keyValuePair in this.dxxFishingStates)
			{
				// In state 1 an NPC moves on when its current animation finishes, and a player
				// moves on when its animation is between 2004 and 2007 as Utility.IsWithinRange
				// tests it.
				if (keyValuePair.Value.iState == 1)
				{
					if (keyValuePair.Key is NPC && (keyValuePair.Key as NPC).xRenderComponent.GetCurrentAnimation().bAtEnd)
					{
						keyValuePair.Value.ChangeState(2, true);
					}
					else if (keyValuePair.Key is PlayerEntity && Utility.IsWithinRange((keyValuePair.Key as PlayerEntity).xRenderComponent.iActiveAnimation, 2004, 2007))
					{
						keyValuePair.Value.ChangeState(2, true);
						// Only the local player who is not already fishing enters the plate's
						// festival mode, through instruction 1.
						if (keyValuePair.Key == CAS.LocalPlayer.xEntity && !this.xFakePlateMaster.bInFishing)
						{
							this.OnInstruction(1, new float[0]);
						}
					}
				}
				else if (keyValuePair.Value.iState == 2)
				{
					// State 2 drops the float from the rod tip over 15 ticks. With 21 pixels, tick
					// 5 is 7 pixels below the tip and tick 15 is 21; NPCs drop 24.
					keyValuePair.Value.iCounter++;
					Vector2 v2RodTipOffset = Vector2.Zero;
					if (keyValuePair.Key is NPC)
					{
						if ((keyValuePair.Key as NPC).enType == NPCCodex.NPCTypes.Main_Polarn)
						{
							v2RodTipOffset = new Vector2(15f, -31f);
						}
						else
						{
							v2RodTipOffset = new Vector2(16f, -30f);
						}
					}
					else if (keyValuePair.Key is PlayerEntity)
					{
						PlayerEntity playerEntity = keyValuePair.Key as PlayerEntity;
						if (FishingPlate.ddiv2LineOffset.ContainsKey(playerEntity.xRenderComponent.iActiveAnimation) && FishingPlate.ddiv2LineOffset[playerEntity.xRenderComponent.iActiveAnimation].Count > playerEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame)
						{
							v2RodTipOffset = FishingPlate.ddiv2LineOffset[playerEntity.xRenderComponent.iActiveAnimation][playerEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame];
						}
						// Player rod tips move 4 pixels outward, left when the direction is 3 and
						// right otherwise, before rounding to whole pixels.
						if (playerEntity.byAnimationDirection == 3)
						{
							v2RodTipOffset.X -= 4f;
						}
						else
						{
							v2RodTipOffset.X += 4f;
						}
					}
					v2RodTipOffset = Utility.Vector2_ToInts(v2RodTipOffset);
					float fDropDistance = 21f;
					if (keyValuePair.Key is NPC)
					{
						fDropDistance += 3f;
					}
					Vector2 v2FloatOffset = v2RodTipOffset + new Vector2(0f, fDropDistance * (keyValuePair.Value.iCounter / 15f));
					SortedAnimated sortedAnimated = this.dxxFloats[keyValuePair.Key];
					sortedAnimated.xTransform.v2Pos = v2FloatOffset + keyValuePair.Key.xTransform.v2Pos;
					// On tick 15 the float lands: water animation, height 15, splash sound and
					// state 3. If this actor is the plate's fishing player, the plate jumps to
					// phase 3 with its counter reset.
					if (keyValuePair.Value.iCounter == 15)
					{
						sortedAnimated.xRenderComponent.fVirtualHeight = 15f;
						sortedAnimated.xRenderComponent.AsAnimated().SwitchAnimation(2);
						Program.game.xSoundSystem.PlayCue("Fishing_FloatHitsWater", sortedAnimated.xTransform.v2Pos);
						keyValuePair.Value.ChangeState(3, true);
						if (this.xFakePlateMaster.xFishingPlayer != null && keyValuePair.Key == this.xFakePlateMaster.xFishingPlayer.xEntity)
						{
							this.xFakePlateMaster.iPhase = 3;
							this.xFakePlateMaster.iCounter = 0;
						}
					}
					else
					{
						// While still falling, the float shows animation 0 at height 40.
						sortedAnimated = this.dxxFloats[keyValuePair.Key];
						sortedAnimated.xRenderComponent.AsAnimated().SwitchAnimation(0);
						sortedAnimated.xRenderComponent.fVirtualHeight = 40f;
					}
				}
				else if (keyValuePair.Value.iState != 3 && keyValuePair.Value.iState != 4 && keyValuePair.Value.iState != 5 && keyValuePair.Value.iState == 10)
				{
					keyValuePair.Value.iCounter++;
					// On tick 24 of the catch there is a splash, and the actor goes back to state
					// 1 if the contest is still running, or to state 400 if not. The queued item
					// is then spawned at the float's X and the actor's Y.
					if (keyValuePair.Value.iCounter == 24)
					{
						Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.dxxFloats[keyValuePair.Key].xTransform.v2Pos + new Vector2(2f, 1f), SortedAnimated.SortedAnimatedEffects.FishingSplashA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 14f;
						if (this.iState == 1)
						{
							keyValuePair.Value.ChangeState(1, true);
						}
						else
						{
							keyValuePair.Value.ChangeState(400, true);
						}
						WorldActor key = keyValuePair.Key;
						SortedAnimated sortedAnimated2 = this.dxxFloats[key];
						Item itemInstance = ItemCodex.GetItemInstance(this.dxenQueuedBait[key]);
						itemInstance.xRenderComponent.v2Offset = Utility.PointToVector2(itemInstance.xRenderComponent.txTexture.Bounds.Center);
						itemInstance.xTransform.v2Pos = sortedAnimated2.xTransform.v2Pos;
						itemInstance.xTransform.v2Pos.Y = key.xTransform.v2Pos.Y;
						Program.game.xSoundSystem.PlayCue("Itemdrop", itemInstance.xTransform.v2Pos);
						if (CAS.RandomInVisual.Next(2) == 0)
						{
							itemInstance.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
						}
						// Spin is 0.1396 radians, 8 degrees, or double that per step; actors at or
						// left of X 785 spin the other way.
						itemInstance.fRotationSpeed = 0.13962634f * (CAS.RandomInVisual.Next(2) + 1);
						if (itemInstance.fRotationSpeed == 0f)
						{
							itemInstance.fRotationSpeed = 0.13962634f;
						}
						if (key.xTransform.v2Pos.X > 785f)
						{
							itemInstance.v2TravelDir = new Vector2(1f, 0f);
						}
						else
						{
							itemInstance.v2TravelDir = new Vector2(-1f, 0f);
							itemInstance.fRotationSpeed *= -1f;
						}
						// The fish flies toward a spot matched to whichever 46 by 30 rectangle the
						// actor stands in, and defaults to the first spot. It is jittered by up to
						// 10 pixels in a random direction.
						Vector2 v2Target = new Vector2(844f, 592f);
						if (new Rectangle(789, 587, 46, 30).Contains(Utility.Vector2ToPoint(key.xTransform.v2Pos)))
						{
							v2Target = new Vector2(844f, 592f);
						}
						else if (new Rectangle(789, 625, 46, 30).Contains(Utility.Vector2ToPoint(key.xTransform.v2Pos)))
						{
							v2Target = new Vector2(859f, 638f);
						}
						else if (new Rectangle(789, 662, 46, 30).Contains(Utility.Vector2ToPoint(key.xTransform.v2Pos)))
						{
							v2Target = new Vector2(850f, 686f);
						}
						else if (new Rectangle(734, 662, 46, 30).Contains(Utility.Vector2ToPoint(key.xTransform.v2Pos)))
						{
							v2Target = new Vector2(723f, 690f);
						}
						else if (new Rectangle(733, 624, 46, 30).Contains(Utility.Vector2ToPoint(key.xTransform.v2Pos)))
						{
							v2Target = new Vector2(722f, 631f);
						}
						else if (new Rectangle(733, 586, 46, 30).Contains(Utility.Vector2ToPoint(key.xTransform.v2Pos)))
						{
							v2Target = new Vector2(727f, 584f);
						}
						v2Target += 10f * (float)CAS.RandomInVisual.NextDouble() * Utility.RandomizeVector2Direction(CAS.RandomInVisual);
						// Each step is one forty-fifth of the distance to the target; the landing
						// Y offset is 30 to 89.
						itemInstance.v2TravelDir = (v2Target - itemInstance.xTransform.v2Pos) / 45f;
						itemInstance.fTargetYOffset = CAS.RandomInVisual.Next(60) + 30;
						itemInstance.xRenderComponent.v2OffsetRenderPos.Y = -15f;
						Program.game.xRenderMaster.RegisterSortedRenderComponent(itemInstance.xRenderComponent);
						// Kept in the list so Update moves the item each tick and instruction 99
						// can unregister it.
						this.lxFishedFishies.Add(itemInstance);
					}
				}
			}
			// Contest clock. Each NPC catches a random drop 240 ticks after each listed bite, so
			// the Rival bites at 200 and lands its fish at 440. The last catches land at 2840 and
			// 2740, before the end at 3000, which gives the Rival 6 fish and Polarn 5.
			if (this.iState == 1)
			{
				this.iCounter++;
				List<int> liRivalBites = new List<int>
				{
					200,
					800,
					1400,
					1800,
					2250,
					2600
				};
				List<int> liPolarnBites = new List<int>
				{
					110,
					600,
					1300,
					2000,
					2500
				};
				if (liRivalBites.Contains(this.iCounter))
				{
					this.NPCBite(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Rival] as NPC);
				}
				if (liRivalBites.Contains(this.iCounter - 240))
				{
					this.NPCGetFish(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Rival] as NPC, this.xFakePlateMaster.GetRandomDrop());
				}
				if (liPolarnBites.Contains(this.iCounter))
				{
					this.NPCBite(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn] as NPC);
				}
				if (liPolarnBites.Contains(this.iCounter - 240))
				{
					this.NPCGetFish(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn] as NPC, this.xFakePlateMaster.GetRandomDrop());
				}
				int iGameLength = 3000;
				// Haddock switches to animation 103 at tick 2944, 56 ticks before the end.
				if (this.iCounter == iGameLength - 56)
				{
					(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Haddock] as NPC).xRenderComponent.SwitchAnimation(103);
				}
				// At the end every actor moves to state 400, and all floats fade over 20 ticks.
				// Local fishing is closed, Render is unregistered, iState becomes 100, and the
				// cutscene's bBreak is cleared.
				if (this.iCounter >= iGameLength)
				{
					foreach (StateAndCounter stateAndCounter in this.dxxFishingStates.Values)
					{
						stateAndCounter.ChangeState(400, true);
					}
					foreach (SortedAnimated sortedAnimated3 in this.dxxFloats.Values)
					{
						Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(sortedAnimated3.xRenderComponent, 20, 1f, 0f), true);
					}
					if (this.xFakePlateMaster.bInFishing)
					{
						this.xFakePlateMaster.EndFishing(true);
					}
					this.xRC.Unregister();
					this.iCounter = 0;
					this.iState = 100;
					Program.game.xCutsceneMaster.bBreak = false;
					return;
				}
			}
			else if (this.iState == 2)
			{
				this.iCounter++;
			}
		}

		/// <summary>
		/// Handles contest instructions: 0 starts the contest, 1 enters local fishing, and 2 to 5
		/// are other players' bite, hook, loss and catch. IDs 9, 10 and 12 choose result dialogue,
		/// 11 resets the state and 99 clears the flying fish.
		/// </summary>
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				// Seeds every player plus Polarn and the Rival in state 1, each with a hidden
				// float at height 40 and a count of 0.
				foreach (PlayerView playerView in Program.game.dixPlayers.Values)
				{
					this.dxxFishingStates[playerView.xEntity] = new StateAndCounter();
				}
				this.dxxFishingStates[(WorldActor)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn]] = new StateAndCounter();
				this.dxxFishingStates[(WorldActor)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Rival]] = new StateAndCounter();
				foreach (WorldActor worldActor in this.dxxFishingStates.Keys)
				{
					this.dxxFishingStates[worldActor].ChangeState(1, true);
					this.dxxFloats[worldActor] = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.FishingFloat, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					this.dxxFloats[worldActor].xRenderComponent.fVirtualHeight = 40f;
					this.dxiCaughtFishies[worldActor] = 0;
				}
				this.iState = 1;
				this.iCounter = 0;
				return;
			}
			if (byInstructionID == 1)
			{
				this.xFakePlateMaster.EnterFestivalGame();
			}
			else if (byInstructionID == 2)
			{
				byte byOwner = (byte)afParams[0];
				// The server relays messages to everyone, so the sender drops its own echo by
				// matching its player number.
				if (byOwner == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
				{
					return;
				}
				Program.game._Player_GetPlayerViewByNumber(byOwner, true);
				this.RemoteBite(byOwner);
			}
			else if (byInstructionID == 3)
			{
				byte byOwner2 = (byte)afParams[0];
				if (byOwner2 == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
				{
					return;
				}
				Program.game._Player_GetPlayerViewByNumber(byOwner2, true);
				this.RemoteHookedFish(byOwner2);
			}
			else if (byInstructionID == 4)
			{
				byte byOwner3 = (byte)afParams[0];
				if (byOwner3 == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
				{
					return;
				}
				Program.game._Player_GetPlayerViewByNumber(byOwner3, true);
				this.RemoteLoseFish(byOwner3);
			}
			else if (byInstructionID == 5)
			{
				byte byOwner4 = (byte)afParams[0];
				if (byOwner4 == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
				{
					return;
				}
				Program.game._Player_GetPlayerViewByNumber(byOwner4, true);
				// Rebuilds the item type from the float sent by LocalGetFish or RemoteGetFish.
				ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)((int)afParams[1]);
				this.RemoteGetFish(byOwner4, enItem);
			}
			else
			{
				if (byInstructionID == 9)
				{
					WorldActor worldActor;
					if (this.GetWinner(out worldActor))
					{
						Program.game._Dialogue_EnterWorldDialogue("Haddock_FishingGame04", false, "");
						return;
					}
					Program.game._Dialogue_EnterWorldDialogue("Haddock_FishingGame04_Tie", false, "");
					return;
				}
				if (byInstructionID == 10)
				{
					// Compares the Rival's count with the best among everyone else. Rival 6
					// against 4 is a Rival win. Rival 5 against 5 is a shared top count, which
					// makes GetWinner false and gives the tie line. Rival 4 against 6 is a loss.
					NPC npc = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Rival] as NPC;
					int iRivalCount = this.dxiCaughtFishies[npc];
					int iBestOtherCount = 0;
					WorldActor worldActor;
					bool winner = this.GetWinner(out worldActor);
					foreach (KeyValuePair<WorldActor, int> keyValuePair in this.dxiCaughtFishies)
					{
						if (keyValuePair.Key != npc && keyValuePair.Value > iBestOtherCount)
						{
							iBestOtherCount = keyValuePair.Value;
						}
					}
					if (iBestOtherCount < iRivalCount)
					{
						Program.game._Dialogue_EnterWorldDialogue("Haddock_FishingGame04_MarinoWon", false, "");
						return;
					}
					if (!winner && iBestOtherCount == iRivalCount)
					{
						Program.game._Dialogue_EnterWorldDialogue("Haddock_FishingGame04_MarinoTie", false, "");
						return;
					}
					Program.game._Dialogue_EnterWorldDialogue("Haddock_FishingGame04_MarinoLost", false, "");
					return;
				}
				else if (byInstructionID == 11)
				{
					this.iState = 0;
					this.iCounter = 0;
				}
				else if (byInstructionID == 12)
				{
					// The rematch variant clears the fishrematch flag first, then uses the same
					// comparison with the rematch dialogue lines.
					Program.game.xGameSessionData.hsActiveStringFlags.Remove("fishrematch");
					NPC npc2 = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Rival] as NPC;
					int iRivalCount = this.dxiCaughtFishies[npc2];
					int iBestOtherCount = 0;
					WorldActor worldActor;
					bool winner2 = this.GetWinner(out worldActor);
					foreach (KeyValuePair<WorldActor, int> keyValuePair2 in this.dxiCaughtFishies)
					{
						if (keyValuePair2.Key != npc2 && keyValuePair2.Value > iBestOtherCount)
						{
							iBestOtherCount = keyValuePair2.Value;
						}
					}
					if (iBestOtherCount < iRivalCount)
					{
						Program.game._Dialogue_EnterWorldDialogue("Haddock_FishingGame04_Rematch_MarinoWon", false, "");
						return;
					}
					if (!winner2 && iBestOtherCount == iRivalCount)
					{
						Program.game._Dialogue_EnterWorldDialogue("Haddock_FishingGame04_Rematch_MarinoTie", false, "");
						return;
					}
					Program.game._Dialogue_EnterWorldDialogue("Haddock_FishingGame04_Rematch_MarinoLost", false, "");
					return;
				}
				else if (byInstructionID == 99)
				{
					foreach (Item item in this.lxFishedFishies)
					{
						item.xRenderComponent.Unregister();
					}
					this.lxFishedFishies.Clear();
				}
			}
		}

		/// <summary>
		/// Per-actor fishing state. This class sets 1 for waiting to cast, 2 for float falling, 3
		/// for float in water, 4 for bite, 10 for catch animation and 400 after the contest.
		/// </summary>
		public Dictionary<WorldActor, StateAndCounter> dxxFishingStates = new Dictionary<WorldActor, StateAndCounter>();

		/// <summary>
		/// Per-actor float sprite; a position of Vector2.Zero marks it as not cast.
		/// </summary>
		public Dictionary<WorldActor, SortedAnimated> dxxFloats = new Dictionary<WorldActor, SortedAnimated>();

		/// <summary>
		/// Item caught by each actor, held until the catch animation spawns it in Update.
		/// </summary>
		public Dictionary<WorldActor, ItemCodex.ItemTypes> dxenQueuedBait = new Dictionary<WorldActor, ItemCodex.ItemTypes>();

		/// <summary>
		/// Caught fish items still moving toward their landing spots.
		/// </summary>
		public List<Item> lxFishedFishies = new List<Item>();

		/// <summary>
		/// Catch count per actor, seeded to 0 by instruction 0 and read by GetWinner and the result
		/// dialogue.
		/// </summary>
		public Dictionary<WorldActor, int> dxiCaughtFishies = new Dictionary<WorldActor, int>();

		/// <summary>
		/// FishingPlate built in OnAdd for the local player's fishing and for random drops.
		/// </summary>
		public FishingPlate xFakePlateMaster;

		/// <summary>
		/// Contest phase: 1 while running, 100 after the end, 0 after instruction 11; in 2 only the
		/// counter advances.
		/// </summary>
		public int iState;

		/// <summary>
		/// Ticks counted in phases 1 and 2, reset when the contest ends.
		/// </summary>
		public int iCounter;

		private ChatbubbleRendercomponent xChatBubbleHaddock;

		/// <summary>
		/// Render delegate registered in OnAdd and unregistered when the contest ends.
		/// </summary>
		public DelegateRenderComponent xRC;
	}
}
