/*
 * Runs a modal pin-placement menu: a newly obtained pin can be put into an empty equipped slot,
 * swapped with a non-sticky equipped pin, or discarded via a fifth "trash" position. The
 * constructor and OnAdd take over input, load textures, build a BadgeRender for the held pin and
 * for each equipped pin, record the pin as seen, snapshot the starting equipment and begin a
 * fade-in. ProcessInput moves iSelection and starts an action; Update advances the action counter
 * and calls CompleteAction at fixed ticks. Place and Throw then run a short pre-close delay and a
 * fade-out, whose end applies the change, sends the equipment over the network, deactivates
 * removed pins and activates new ones, then destroys the watcher. Render reads the same counters
 * each frame to animate everything.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Lidgren.Network;

using System.Linq;

namespace Watchers
{
	public class PlaceBadgeWatcher : Watcher, ICanHazInput
	{
		
		/// <summary>
		/// Fade-in counter: OnAdd sets it to 1, Update raises it to 10, then it goes negative and
		/// keeps falling; ProcessInput ignores input until it reaches -1.
		/// </summary>
		int iAppearCounter;
		/// <summary>
		/// Fade-out counter: 0 until the pre-close delay ends, then counts up to 10, where the
		/// watcher applies its result and destroys itself.
		/// </summary>
		int iClosingCounter;
		/// <summary>
		/// Set to 1 by CompleteAction for Place and Throw; the next Update turns it into the start
		/// of the fade-out.
		/// </summary>
		int iPreCloseDelay;
		/// <summary>
		/// Registered in OnAdd; its fAlpha is multiplied into every draw, so it drives both fades.
		/// </summary>
		public DelegateRenderComponent delRender;

		Texture2D txTopBG, txDetailsBGA, txDetailsBGB, txArrowDown, txArrowSwap, txTrash;

		public PinSpawned xParentWatcher;
		PinCodex.PinType enBadgeType;

		/// <summary>
		/// One entry per equipped pin, in slot order, built in OnAdd; indexed by iSelection 0–3,
		/// and the network messages read four pins, so at least four slots are expected.
		/// </summary>
		List<BadgeRender> lxEquippedBadges = new List<BadgeRender>();
		/// <summary>
		/// The pin in hand; after a Swap it holds the pin taken out of the slot, and OnExitAction
		/// marks it EmptySlot after Place or Throw.
		/// </summary>
		BadgeRender xBadgeToPlace;

		/// <summary>
		/// Copy of the equipped pins taken at the end of OnAdd; compared with the final equipment
		/// at close to decide which pins to deactivate or activate.
		/// </summary>
		public List<PinCodex.PinType> lenEquippedAtStart = new List<PinCodex.PinType>();

		/// <summary>
		/// 0–3 selects an equipped slot; 4 selects discarding the held pin.
		/// </summary>
		public int iSelection;
		/// <summary>
		/// 0 when idle; pressing Action on a sticky pin sets it to 1, Update counts it to 12 and
		/// resets it, and Render jitters the selected badge meanwhile.
		/// </summary>
		public int iShakeCounter;
		
		/// <summary>
		/// None is idle; Place fills an empty slot, Swap exchanges with a non-sticky equipped pin,
		/// Throw discards the held pin.
		/// </summary>
		public enum Action
		{
			None,
			Place,
			Swap,
			Throw,
		};
		
		
		#region GRAPHICS_ANIMATE

		/// <summary>
		/// Reset by StartAction and incremented each Update while an action runs; Render divides it
		/// by a per-action duration to get animation progress.
		/// </summary>
		public int iActionVisualCounter;
		public Action enActionAnimation;

		#endregion

		






		/// <summary>
		/// Claims input at once, so input comes here even before OnAdd runs; OnAdd claims it again.
		/// </summary>
		public PlaceBadgeWatcher(PinCodex.PinType enBadgeType, PinSpawned xParentWatcher = null)
		{			
			Program.game.xStolenInput = this;
			this.xParentWatcher = xParentWatcher;
			this.enBadgeType = enBadgeType;
		}

		

		#region RENDERING

		/// <summary>
		/// Expects an open batch on entry; it restarts the batch with the ColorReplace shader so
		/// badges are tinted by their palettes, then reopens a plain Deferred batch before
		/// returning.
		/// </summary>
		public void Render(SpriteBatch spriteBatch)
		{
			spriteBatch.Draw(txTopBG, new Vector2(127, 120f), null, delRender.cColor * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

			float extraY = 0;
			float extraY_BottomBoxes = 0;
			// 8 ticks matches Update completing a Swap at tick 8; e.g. at counter 4 the fraction
			// is 0.5, so the upper box moves down 30.5 px and the lower box up 30.5 px, halfway to
			// trading places.
			int iMaxActionDuration = 8;
			if (enActionAnimation == Action.Swap)
			{
				float fPercent = Math.Min(1, iActionVisualCounter / (float)iMaxActionDuration);
				extraY += 61 * fPercent;
				extraY_BottomBoxes -= 61 * fPercent;
			}


			spriteBatch.Draw(txDetailsBGB, new Vector2(139, 226) + new Vector2(0, extraY), null, delRender.cColor * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

			// The lower description box appears only when the trash position or an occupied slot
			// is selected.
			if (iSelection == 4 || lxEquippedBadges[iSelection].xInfo.enType != PinCodex.PinType.EmptySlot)
			{
				spriteBatch.Draw(txDetailsBGB, new Vector2(139, 287) + new Vector2(0, extraY_BottomBoxes), null, delRender.cColor * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
			}





			string sCutToSize;
			// Slot i sits at x = 167 + 61i, e.g. slot 2 at 289; the trash position 4 gets 11 px
			// more, 422.
			Vector2 v2RenderAt = new Vector2(167+iSelection*61, 69);
			if (iSelection == 4)
			{
				v2RenderAt.X += 11;
			}

			Vector2 v2ArrowOffset = v2RenderAt;


			// Hint arrows only while idle: a swap arrow for an occupied non-sticky slot, none for
			// a sticky one, a down arrow for an empty slot.
			if (enActionAnimation == Action.None)
			{
				if (xBadgeToPlace.xInfo.enType != PinCodex.PinType.EmptySlot && iSelection < 4)
				{
					if (lxEquippedBadges[iSelection].xInfo.enType != PinCodex.PinType.EmptySlot)
					{
						if (!lxEquippedBadges[iSelection].xInfo.bSticky)
						{
							spriteBatch.Draw(txArrowSwap, v2ArrowOffset+new Vector2(21,52), null, delRender.cColor * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
							spriteBatch.Draw(txArrowSwap, new Vector2(148, 272), null, delRender.cColor * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
						}
					}
					else
					{
						spriteBatch.Draw(txArrowDown, v2ArrowOffset+new Vector2(21,54), null, delRender.cColor * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
					}
				}
				else if(iSelection == 4 && enActionAnimation == Action.None)
				{
					// On the trash position the lower box shows the trash icon and a fixed trash
					// description, since there is no equipped pin to describe.
					spriteBatch.Draw(txArrowDown, v2ArrowOffset+new Vector2(21,54), null, delRender.cColor * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
					spriteBatch.Draw(txTrash, new Vector2(146, 303), new Rectangle(0, 0, 20, 21), delRender.cColor * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

					// Render 'empty' block description, instead of hover
					string strDescription = CAS.GetLibraryText("Pins", "TrashDescription");
					SpriteFont fontUsed = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
					sCutToSize = Utility.String_CutToSize(strDescription, 317, fontUsed);

					Program.game._RenderMaster_RenderTextWithOutline(fontUsed, sCutToSize,
						new Vector2(174, 315), Utility.Vector2_ToInts(new Vector2(0, fontUsed.MeasureString(sCutToSize).Y / 2f)), 1f,
						new Color(235, 204, 144), new Color(18, 12, 8), false);

				}
			
			}





			#region RENDER_BADGE_TO_PLACE_AND_DESCRIPTION

			spriteBatch.End();

			// An EmptySlot BadgeRender has no palette, so the shader then keeps whatever palette
			// was set before.
			if(xBadgeToPlace.av4Palette != null)
			RenderMaster.ChangeClothingSetInShader_IncompleteSet(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, xBadgeToPlace.av4Palette);

			spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

			// Place drops the held badge 77 px over 6 ticks (counter 3 gives 38.5 px); Throw moves
			// it 100 px down and 27 px right while fading over 12 ticks, so counter 6 gives 50 px,
			// 13.5 px and half opacity.
			float fBadgeToPutOpacity = 1;
			if(enActionAnimation == Action.Place || enActionAnimation == Action.Swap)
			{
				if(enActionAnimation == Action.Place)
				iMaxActionDuration = 6;

				float fPercent=Math.Min(1,iActionVisualCounter/(float)iMaxActionDuration);
				v2RenderAt.Y += 77*fPercent;
			}
			else if(enActionAnimation == Action.Throw)
			{
				iMaxActionDuration = 12;
				float fPercent=Math.Min(1,iActionVisualCounter/(float)iMaxActionDuration);
				v2RenderAt.Y += 100*fPercent;
				fBadgeToPutOpacity = 1-fPercent;
				
				v2RenderAt.X += 27*fPercent;
			}


			// The held pin is drawn small in the upper box and large at the animated position; the
			// description below is drawn even for EmptySlot.
			if (xBadgeToPlace.xInfo.enType != PinCodex.PinType.EmptySlot)
			{
				spriteBatch.Draw(xBadgeToPlace.txBadgeSmallShape,
					new Vector2(145, 241) + new Vector2(0, extraY),
					new Rectangle(0, 0, 20, 21),
					delRender.cColor * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

				spriteBatch.Draw(xBadgeToPlace.txBadgeSmallSymbol,
					new Vector2(145, 241) + new Vector2(0, extraY),
					new Rectangle(0, 0, 20, 21),
					delRender.cColor * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

				spriteBatch.Draw(xBadgeToPlace.txBadgeBigShape, v2RenderAt, null, delRender.cColor * delRender.fAlpha * fBadgeToPutOpacity, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
				spriteBatch.Draw(xBadgeToPlace.txBadgeBigSymbol, v2RenderAt, null, delRender.cColor * delRender.fAlpha * fBadgeToPutOpacity, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
			}

			// Wrapped to 317 px wide and offset by half its measured height so the text is centred
			// vertically on the anchor.
			sCutToSize = Utility.String_CutToSize(xBadgeToPlace.xInfo.sDescription, 317, xBadgeToPlace.xInfo.fontDescription);
			
			Program.game._RenderMaster_RenderTextWithOutline(xBadgeToPlace.xInfo.fontDescription, sCutToSize,
				new Vector2(174, 254) + new Vector2(0, extraY), Utility.Vector2_ToInts(new Vector2(0, xBadgeToPlace.xInfo.fontDescription.MeasureString(sCutToSize).Y / 2f)), 1f,
				new Color(235, 204, 144)*delRender.fAlpha, new Color(18, 12, 8) * delRender.fAlpha, false);

			#endregion

			


			
			// Each occupied slot is drawn with its own palette; the selected one may shake, rises
			// 77 px during a Swap to meet the held badge going down, and has its details drawn in
			// the lower box.
			for (int i = 0; i < lxEquippedBadges.Count; i++)
			{
				if (lxEquippedBadges[i].xInfo.enType != PinCodex.PinType.EmptySlot)
				{
					BadgeRender xBadge = lxEquippedBadges[i];

					RenderMaster.ChangeClothingSetInShader_IncompleteSet(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, xBadge.av4Palette);

					v2RenderAt = new Vector2(167 + 61 * i, 146);

					if (iSelection == i)
					{
						if (iShakeCounter > 0)
						{
							// The counter runs 1–11: values 1–3 and 8–11 shift left 1 px and 4–7
							// shift right, giving a left-right-left wiggle.
							if ((iShakeCounter % 8) < 4)
							{
								v2RenderAt.X += -1;
							}
							else
							{
								v2RenderAt.X += +1;
							}
						}

						if (enActionAnimation == Action.Swap)
						{
							// Only Place and Throw reassign the duration above, so under Swap it
							// is still 8 and this lift stays in step with the held badge.
							float fPercent = Math.Min(1, iActionVisualCounter / (float)iMaxActionDuration);
							v2RenderAt.Y += -77f * fPercent;
						}
					}

					spriteBatch.Draw(xBadge.txBadgeBigShape, v2RenderAt, null, delRender.cColor * delRender.fAlpha, 0f,
						Vector2.Zero, 1f, SpriteEffects.None, 0f);

					spriteBatch.Draw(xBadge.txBadgeBigSymbol, v2RenderAt, null, delRender.cColor * delRender.fAlpha, 0f,
						Vector2.Zero, 1f, SpriteEffects.None, 0f);

					if (xBadge.txBadgeBigShape_Cracked != null)
					{
						spriteBatch.Draw(xBadge.txBadgeBigShape_Cracked, v2RenderAt, null, delRender.cColor * delRender.fAlpha, 0f,
							Vector2.Zero, 1f, SpriteEffects.None, 0f);
					}

					if (iSelection == i)
					{
						spriteBatch.Draw(xBadge.txBadgeSmallShape, new Vector2(145, 302) + new Vector2(0, extraY_BottomBoxes),
							new Rectangle(0, 0, 20, 21),
							delRender.cColor * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

						spriteBatch.Draw(xBadge.txBadgeSmallSymbol, new Vector2(145, 302) + new Vector2(0, extraY_BottomBoxes),
							new Rectangle(0, 0, 20, 21),
							delRender.cColor * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);


						sCutToSize = Utility.String_CutToSize(xBadge.xInfo.sDescription, 317, xBadge.xInfo.fontDescription);

						Program.game._RenderMaster_RenderTextWithOutline(xBadge.xInfo.fontDescription, sCutToSize,
							new Vector2(174, 315) + new Vector2(0, extraY_BottomBoxes), Utility.Vector2_ToInts(new Vector2(0, xBadge.xInfo.fontDescription.MeasureString(sCutToSize).Y / 2f)), 1f,
							new Color(235, 204, 144) * delRender.fAlpha, new Color(18, 12, 8) * delRender.fAlpha, false);

					}
				}
			}

		
			// Ends the shader batch and reopens a default batch so later GUI drawing is not
			// tinted.
			spriteBatch.End();
			
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
		}






		/// <summary>
		/// Textures and palette for one pin type; a slot marked EmptySlot gets the null texture for
		/// its four sprites and no palette or crack overlay.
		/// </summary>
		public class BadgeRender
		{
			public PinInfo xInfo;

			public Texture2D txBadgeBigSymbol;
			public Texture2D txBadgeBigShape;
			public Texture2D txBadgeBigShape_Cracked;

			public Texture2D txBadgeSmallSymbol;
			public Texture2D txBadgeSmallShape;

			public Vector4[] av4Palette;

			public BadgeRender(PinCodex.PinType enType)
			{
				xInfo = PinCodex.GetInfo(enType);

				if (enType == PinCodex.PinType.EmptySlot)
				{
					txBadgeBigShape = txBadgeBigSymbol = txBadgeSmallShape = txBadgeSmallSymbol = RenderMaster.txNullTex;
					return;
				}



				txBadgeBigSymbol = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/Pins/Icon_" + xInfo.sSymbol);
				txBadgeBigShape = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/Pins/Shape_" + xInfo.sShape);

				// Only broken pins get a crack overlay, which Render draws over the big shape when
				// present.
				if (xInfo.bBroken)
				{
					this.txBadgeBigShape_Cracked = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/Pins/Cracks_" + xInfo.sShape);
				}

				



				txBadgeSmallShape = CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/Badges/Shapes/"+xInfo.sShape);
				txBadgeSmallSymbol = CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/Badges/Symbols/"+xInfo.sSymbol);

				// The palette texture goes through PaletteData to get the colour array that
				// ChangeClothingSetInShader_IncompleteSet feeds to ColorReplace.
				PlayerPalette.PaletteData pdPalette = new PlayerPalette.PaletteData("Standard", CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/Badges/Palettes/"+xInfo.sPalette));
				av4Palette = pdPalette.av4Palette;
			}


		}

		#endregion

		#region INPUT

		/// <summary>
		/// Input is refused while an action animates, during fade-in or fade-out, or in the
		/// pre-close delay; Back and Menu are consumed without effect, so closing happens only
		/// through Place or Throw.
		/// </summary>
		public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
		{
			if (this.enActionAnimation != Action.None)
			{
				return;
			}

			if (this.iClosingCounter > 0 || iAppearCounter > -1)
			{
				return;
			}

			if (iPreCloseDelay > 0)
			{
				return;
			}

			if (xMenuInput.MenuBack.bPressed)
			{
				return;
			}

			if (xMenuInput.MenuButton.bPressed)
			{
				return;
			}

			// Trash position throws; an empty slot places; a sticky pin only shakes; any other pin
			// swaps. The equip cue plays in all four cases, including the shake.
			if (xMenuInput.Action.bPressed)
			{
				// Start animation

				if (iSelection == 4)
				{
					this.StartAction(Action.Throw);
				}
				else if (lxEquippedBadges[iSelection].xInfo.enType == PinCodex.PinType.EmptySlot)
				{
					this.StartAction(Action.Place);
				}
				else if (lxEquippedBadges[iSelection].xInfo.bSticky)
				{
					// Wiggle box
					iShakeCounter = 1;
				}
				else
				{
					this.StartAction(Action.Swap);
				}
				
				Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");

				return;
			}

			// Selection wraps over five positions: Right from 4 goes to 0, Left from 0 goes to 4;
			// moving stops any shake.
			if (xMenuInput.Right.bPressed)
			{
				iShakeCounter = 0;
				iSelection++;

				if (iSelection > 4)
				{
					iSelection = 0;
				}
				Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
			}
			else if (xMenuInput.Left.bPressed)
			{
				iShakeCounter = 0;
				iSelection--;

				if (iSelection < 0)
				{
					iSelection = 4;
				}
				
				Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
			}
			
		}

		#endregion

		#region BODY_ACTION

		/// <summary>
		/// Update advances the counter from 0 and calls CompleteAction at the tick fixed for that
		/// action.
		/// </summary>
		public void StartAction(Action enAction)
		{
			this.enActionAnimation = enAction;
			this.iActionVisualCounter = 0;
		}

		/// <summary>
		/// Place and Throw only start closing here and leave the animation flag set so OnExitAction
		/// knows what to apply; Swap takes effect at once and returns to idle, leaving the old pin
		/// in hand for another choice.
		/// </summary>
		public void CompleteAction(Action enAction)
		{
			if(enAction == Action.Place)
			{
				this.iPreCloseDelay = 1;
			}
			else if(enAction == Action.Swap)
			{
				BadgeRender xPrevBadge = this.xBadgeToPlace;	// To swap to
				BadgeRender xCurrentBadge = this.lxEquippedBadges[this.iSelection];
				this.lxEquippedBadges[this.iSelection] = xPrevBadge;
				this.xBadgeToPlace = xCurrentBadge;

				// Equip after swap since we need to know what's going to deactivate
				Program.game._RogueLike_EquipPin(CAS.LocalPlayer, xPrevBadge.xInfo.enType, iSelection);

				


				// Reset to something with no animation and such
				this.enActionAnimation = Action.None;
			}
			else if(enAction == Action.Throw)
			{
				this.iPreCloseDelay = 1;
			}
		}

		/// <summary>
		/// Called once the fade-out ends: Place equips the held pin in the selected slot and
		/// rebuilds that slot's visuals; Place and Throw both empty the held pin.
		/// </summary>
		public void OnExitAction()
		{
			if (enActionAnimation == Action.Place)
			{
				// Now set the corresponding item
				Program.game._RogueLike_EquipPin(CAS.LocalPlayer, this.xBadgeToPlace.xInfo.enType, iSelection);
				lxEquippedBadges[iSelection] = new BadgeRender(this.xBadgeToPlace.xInfo.enType);

				this.xBadgeToPlace.xInfo.enType = PinCodex.PinType.EmptySlot;
			}
			else if(enActionAnimation == Action.Throw)
			{
				this.xBadgeToPlace.xInfo.enType = PinCodex.PinType.EmptySlot;
			}

			enActionAnimation = Action.None;
		}
		
		#region REMOVE_TO_OWN_WATCHER

		public override void OnAdd()
		{
			// The render component starts at alpha 0 and the appear counter at 1 so Update fades
			// the menu in over the next ticks.
			delRender = new DelegateRenderComponent(Render);
			Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);
			delRender.fAlpha = 0;
			this.iAppearCounter = 1;

			Program.game.xStolenInput = this;

			txTopBG = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/Pins/TopBg");

			txArrowDown = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/Pins/ArrowDown");
			txArrowSwap = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/Pins/SwapArrow");
			txDetailsBGA = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/Pins/InfoBgA");
			txDetailsBGB = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/Pins/InfoBgB");
			txTrash = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/Pins/Trash_Small");

			// The codex records the pin's enLibraryDisplay if it has one, otherwise the pin's own
			// type.
			this.xBadgeToPlace = new BadgeRender(this.enBadgeType);

			
			// Add to codex
			if (xBadgeToPlace.xInfo.enLibraryDisplay == PinCodex.PinType.EmptySlot)
			{
				CAS.LocalRogueLikeData.henSeenPins.Add(this.enBadgeType);
			}
			else
			{
				CAS.LocalRogueLikeData.henSeenPins.Add(xBadgeToPlace.xInfo.enLibraryDisplay);
			}

			// Selection starts on the first empty slot; with none it stays 0. E.g. pins [A, Empty,
			// Empty, B] give iSelection 1.
			int iEmptyIndex = -1;
			for (int i = 0; i < CAS.LocalPlayer.xEquipment.lenEquippedPins.Count; i++)
			{
				this.lxEquippedBadges.Add(new BadgeRender(CAS.LocalPlayer.xEquipment.lenEquippedPins[i]));
				if (this.lxEquippedBadges[i].xInfo.enType == PinCodex.PinType.EmptySlot && iEmptyIndex == -1)
				{
					iEmptyIndex = i;
				}
			}

			if (iEmptyIndex >= 0)
			{
				iSelection = iEmptyIndex;
			}

			this.lenEquippedAtStart = CAS.LocalPlayer.xEquipment.lenEquippedPins.ToList<PinCodex.PinType>();
		}

		/// <summary>
		/// Per tick: shake, pre-close delay, fade-out and finalise, fade-in, then action progress.
		/// </summary>
		public override void Update()
		{
			if (iShakeCounter > 0)
			{
				if ((++iShakeCounter) == 12)
				{
					iShakeCounter = 0;
				}

				
			}

			if (iPreCloseDelay > 0)
			{
				this.iPreCloseDelay++;

				if (iPreCloseDelay == 2)
				{
					iPreCloseDelay = 0;
					this.iClosingCounter = 1;
				}
				else
				{
					return;
				}
			}

			// GUI
			if (iClosingCounter > 0)
			{
				iClosingCounter++;
				// The counter is raised before use, so alpha runs 0.8, 0.7, … down to 0 at 10.
				delRender.fAlpha = 1 - iClosingCounter / 10f;

				if (iClosingCounter >= 10)
				{
					// Runs before the messages are built so a Place is already in the equipment
					// that gets sent.
					OnExitAction();

					// Equip both on client too

					if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
					{
						OutMessage msgUpdated = Program.game._Network_CreateMessage(NetworkMessageType.Client_Message, false);
						msgUpdated.Write((byte)ClientMessage.PlayerEquipmentUpdate);
						msgUpdated.Write(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);

						msgUpdated.Write((UInt16)CAS.LocalPlayer.xEquipment.lenEquippedPins[0]);
						msgUpdated.Write((UInt16)CAS.LocalPlayer.xEquipment.lenEquippedPins[1]);
						msgUpdated.Write((UInt16)CAS.LocalPlayer.xEquipment.lenEquippedPins[2]);
						msgUpdated.Write((UInt16)CAS.LocalPlayer.xEquipment.lenEquippedPins[3]);
						Program.game._Network_SendMessage(msgUpdated, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);

					}
					else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
					{
						OutMessage msgUpdated = Program.game._Network_CreateMessage(NetworkMessageType.Client_Message, false);
						msgUpdated.Write((byte)ClientMessage.PlayerEquipmentUpdate);

						msgUpdated.Write((UInt16)CAS.LocalPlayer.xEquipment.lenEquippedPins[0]);
						msgUpdated.Write((UInt16)CAS.LocalPlayer.xEquipment.lenEquippedPins[1]);
						msgUpdated.Write((UInt16)CAS.LocalPlayer.xEquipment.lenEquippedPins[2]);
						msgUpdated.Write((UInt16)CAS.LocalPlayer.xEquipment.lenEquippedPins[3]);
						Program.game._Network_SendMessage(msgUpdated, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
					}

					// Now change actual equips

					for (int i = 0; i < this.lenEquippedAtStart.Count; i++)
					{
						// If it's not equipped now, remove it
						if (!CAS.LocalPlayer.xEquipment.lenEquippedPins.Contains(this.lenEquippedAtStart[i]))
						{
							// E.g. start [A, B, Empty, Empty] and end [A, C, D, Empty]: B is
							// deactivated here, C and D activated below, and A and Empty, present
							// in both, are left alone.
							Program.game._RogueLike_DeactivatePin(CAS.LocalPlayer, this.lenEquippedAtStart[i], true);
						}
					}

					// Adding new ones isn't immediate, show effect OnActivate
					for (int i = 0; i < CAS.LocalPlayer.xEquipment.lenEquippedPins.Count; i++)
					{
						if (!this.lenEquippedAtStart.Contains(CAS.LocalPlayer.xEquipment.lenEquippedPins[i]))
						{
							Program.game._RogueLike_ActivatePin(CAS.LocalPlayer, CAS.LocalPlayer.xEquipment.lenEquippedPins[i], true);
						}
					}
					
					


					// Destroy
					this.bToBeDestroyed = true;
					// Stops rendering and gives input back, unless another watcher has already
					// taken it.
					this.delRender.Unregister();

					if (Program.game.xStolenInput == this)
					{
						Program.game.xStolenInput = null;
					}
				}
			}

			if (iAppearCounter > 0)
			{
				iAppearCounter++;
				// From 1 the alpha runs 0.2, 0.3, … up to 1.0 at 10, then the counter is set to
				// -1.
				delRender.fAlpha = iAppearCounter / 10f;

				if (iAppearCounter >= 10)
				{
					iAppearCounter = -1;
				}
			}
			else if (iAppearCounter < 0)
			{
				// Only the sign matters afterwards; ProcessInput needs it to be -1 or below.
				iAppearCounter--;
			}

			
			if (enActionAnimation != Action.None)
			{
				this.iActionVisualCounter++;

				
				if (this.enActionAnimation == Action.Place)
				{
					if (iActionVisualCounter == 6)
					{
						// Burst ONLY on particular time
						// Burst!
						for (int i = 0; i < 30; i++)
						{
							// Fires at tick 6, as the 6-tick drop lands: 30 glitter particles
							// start 5–30 px out from the slot's centre (167 + 61i + 27, 175) and
							// move outward at speed 1–3.
							Vector2 v2BadgeAt = new Vector2(167 + this.iSelection * 61, 146) + new Vector2(27, 29);
							Vector2 v2MoveDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
							SortedAnimated.SortedAnimatedEffects enEffect = Utility.RandomizeAnEnumFromSelected(CAS.RandomInVisual, new SortedAnimated.SortedAnimatedEffects[]{SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn,
								SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter,
								SortedAnimated.SortedAnimatedEffects.Glitter_Small_Summer});

							_Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2BadgeAt + v2MoveDir * (5 + 25 * (float)CAS.RandomInVisual.NextDouble()), enEffect, v2MoveDir * (1 + ((float)CAS.RandomInVisual.NextDouble()) * 2), 34, 4, 0.92f,
                                RenderMaster.SubRenderLayer.GUI));

							xEffect.xRenderComponent.xCamera = new Camera();
						}
						
					}
					else if (iActionVisualCounter == 40)
					{
						// Place completes at tick 40, leaving time for the burst after the badge
						// lands; Swap and Throw complete at tick 8.
						CompleteAction(enActionAnimation);
					}
				}
				else if (this.enActionAnimation == Action.Swap)
				{
					

					if (iActionVisualCounter == 8)
					{
						CompleteAction(enActionAnimation);
					}
				}
				else if (this.enActionAnimation == Action.Throw)
				{
					if (iActionVisualCounter == 8)
					{
						CompleteAction(enActionAnimation);
					}
				}
				
			}
		}

		/// <summary>
		/// Releases input if the watcher is removed while it still holds it.
		/// </summary>
		public override void OnRemove()
		{
			if (Program.game.xStolenInput == this)
			{
				Program.game.xStolenInput = null;
			}
		}

		#endregion

		#endregion
	}
}
