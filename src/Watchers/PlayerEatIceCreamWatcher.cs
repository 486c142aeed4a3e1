/*
 * Plays a player's ice-cream eating sequence. It stacks one scoop sprite per flavor above the
 * player, then eats the scoops from the top down and applies each flavor's effect as its scoop
 * goes. Update is a frame-counted state machine: 0 builds the stack, 1 winds up the gobble, 2 eats
 * one scoop per pass, and 3 stops and flags destruction. lsFlavors and lxIceCreamBalls stay
 * index-aligned because entries are removed from the end of both together. AddEffect turns a
 * flavor string into a permanent stat bonus (applied only for the local player), a floating text
 * notice and, unless suppressed, a colour flash.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Watchers
{
	public class PlayerEatIceCreamWatcher : Watcher
	{
		public List<string> lsFlavors;
		public SoG.PlayerView xView;

		public int iState;
		public int iCounter;
		/// <summary>
		/// Counts the scoops finished before the current one. It spaces out the timing arguments of
		/// each stat notice.
		/// </summary>
		public int iEaten;

		public List<SoG.SortedAnimated> lxIceCreamBalls = new List<SoG.SortedAnimated>();

		/// <summary>
		/// Captured before any flavors are removed, so the notice timings use the original count.
		/// </summary>
		public int iFlavorsAtStart;

		public PlayerEatIceCreamWatcher(SoG.PlayerView xView, List<string> lsFlavors)
		{
			this.xView = xView;
			this.lsFlavors = lsFlavors;
			this.iFlavorsAtStart = lsFlavors.Count;

			// The eat animation starts in the constructor, before the watcher is added.
			xView.xEntity.xRenderComponent.SwitchAnimation((ushort)SoG.SpriteName.Heroes_Action_Eat, SoG.Animation.CancelOptions.IgnoreIfPlaying);
		}


		/// <summary>
		/// Applies one flavor's effect to xView. Update always passes bNoBlink as true, so only
		/// other callers get the flash.
		/// </summary>
		public void AddEffect(string s, bool bNoBlink = false)
		{
			Microsoft.Xna.Framework.Graphics.Texture2D txExtraEffect = null;

			Color c = new Color(88, 24, 0);
			Color cBlink = new Color(249, 171, 35);
			// An unmatched flavor keeps the defaults and leaves sStrength empty, so it grants no
			// stat and shows no text.
			string sStrength = "";
			Microsoft.Xna.Framework.Graphics.SpriteFont xStrFont = SoG.FontManager.GetFont(SoG.FontManager.FontType.Bold8Spacing1);

			if (s == "Apple")
			{
				c = new Color(145, 230, 125);

				// 5% of base max HP, truncated: a base of 230 gives 11.
				int iBoostAmount = (int)(xView.xEntity.xBaseStats.iBaseMaxHP * 0.05f);

				SoG.EquipmentInfo.StatEnum et = SoG.EquipmentInfo.StatEnum.MaxHP;
				// Only the local player's stats change here. The text notice still appears for any
				// player.
				if (xView == SoG.CAS.LocalPlayer)
				{
					SoG.Program.game._Player_SetPermanentStatBonus(xView, et, SoG.Program.game._Player_GetCurrentPermanentStatBonus(xView, et) + iBoostAmount);
				}

				sStrength = "MaxHP +" + iBoostAmount;
			}
			else if (s == "Carrot")
			{
				c = new Color(255, 155, 100);

				// The boosts scale with the floor. For example, floor 3 gives 4 + 3 = 7 ASPD.
				int iBoostAmount = 4 + SoG.CAS.RogueLikeSession.iCurrentFloor * 1;
				sStrength = "ASPD +" + iBoostAmount;
				SoG.EquipmentInfo.StatEnum et = SoG.EquipmentInfo.StatEnum.ASPD;
				if (xView == SoG.CAS.LocalPlayer)
				{
					SoG.Program.game._Player_SetPermanentStatBonus(xView, et, SoG.Program.game._Player_GetCurrentPermanentStatBonus(xView, et) + iBoostAmount);
				}
			}
			else if (s == "Fish")
			{
				c = new Color(134, 205, 221);

				int iBoostAmount = 7 + SoG.CAS.RogueLikeSession.iCurrentFloor * 3;

				sStrength = "MATK +" + iBoostAmount;
				SoG.EquipmentInfo.StatEnum et = SoG.EquipmentInfo.StatEnum.MATK;
				if (xView == SoG.CAS.LocalPlayer)
				{
					SoG.Program.game._Player_SetPermanentStatBonus(xView, et, SoG.Program.game._Player_GetCurrentPermanentStatBonus(xView, et) + iBoostAmount);
				}
			}
			else if (s == "Egg")
			{
				c = new Color(234, 167, 237);
				sStrength = "";

				// Egg shows no text of its own. It applies the flavor that FlavorNumberToString
				// returns for a random number from 0 to 9, with no flash.
				AddEffect(Bagmen.DesertPortTownBagman.FlavorNumberToString(SoG.RogueLikeMode.randLevelLoadStuff.Next(10)), true);
			}
			else if (s == "Mushroom")
			{
				c = new Color(187, 160, 243);

				int iBoostAmount = 5 + SoG.CAS.RogueLikeSession.iCurrentFloor * 2;
				sStrength = "MaxEP +" + iBoostAmount;
				SoG.EquipmentInfo.StatEnum et = SoG.EquipmentInfo.StatEnum.MaxEP;
				if (xView == SoG.CAS.LocalPlayer)
				{
					SoG.Program.game._Player_SetPermanentStatBonus(xView, et, SoG.Program.game._Player_GetCurrentPermanentStatBonus(xView, et) + iBoostAmount);
				}
			}
			else if (s == "Banana")
			{
				c = new Color(255, 199, 100);

				int iBoostAmount = 10 + SoG.CAS.RogueLikeSession.iCurrentFloor * 2;
				sStrength = "EPReg +" + iBoostAmount;
				SoG.EquipmentInfo.StatEnum et = SoG.EquipmentInfo.StatEnum.EPRegen;
				if (xView == SoG.CAS.LocalPlayer)
				{
					SoG.Program.game._Player_SetPermanentStatBonus(xView, et, SoG.Program.game._Player_GetCurrentPermanentStatBonus(xView, et) + iBoostAmount);
				}
			}
			else if (s == "Crab")
			{
				c = new Color(253, 114, 62);

				int iBoostAmount = 4 + SoG.CAS.RogueLikeSession.iCurrentFloor * 1;
				sStrength = "DEF +" + iBoostAmount;
				SoG.EquipmentInfo.StatEnum et = SoG.EquipmentInfo.StatEnum.DEF;
				if (xView == SoG.CAS.LocalPlayer)
				{
					SoG.Program.game._Player_SetPermanentStatBonus(xView, et, SoG.Program.game._Player_GetCurrentPermanentStatBonus(xView, et) + iBoostAmount);
				}
			}
			else if (s == "Gingerbread")
			{
				c = new Color(228, 169, 129);

				int iBoostAmount = 4 + SoG.CAS.RogueLikeSession.iCurrentFloor * 1;
				sStrength = "Crit +" + iBoostAmount;
				SoG.EquipmentInfo.StatEnum et = SoG.EquipmentInfo.StatEnum.Crit;
				if (xView == SoG.CAS.LocalPlayer)
				{
					SoG.Program.game._Player_SetPermanentStatBonus(xView, et, SoG.Program.game._Player_GetCurrentPermanentStatBonus(xView, et) + iBoostAmount);
				}
			}
			else if (s == "Pumpkin")
			{
				c = new Color(255, 201, 149);

				int iBoostAmount = 7 + SoG.CAS.RogueLikeSession.iCurrentFloor * 3;
				sStrength = "ATK +" + iBoostAmount;
				SoG.EquipmentInfo.StatEnum et = SoG.EquipmentInfo.StatEnum.ATK;
				if (xView == SoG.CAS.LocalPlayer)
				{
					SoG.Program.game._Player_SetPermanentStatBonus(xView, et, SoG.Program.game._Player_GetCurrentPermanentStatBonus(xView, et) + iBoostAmount);
				}
			}
			else if (s == "CandyCane")
			{
				c = new Color(255, 211, 234);

				int iBoostAmount = 9 + SoG.CAS.RogueLikeSession.iCurrentFloor * 1;
				sStrength = "CSPD +" + iBoostAmount;
				SoG.EquipmentInfo.StatEnum et = SoG.EquipmentInfo.StatEnum.CSPD;
				if (xView == SoG.CAS.LocalPlayer)
				{
					SoG.Program.game._Player_SetPermanentStatBonus(xView, et, SoG.Program.game._Player_GetCurrentPermanentStatBonus(xView, et) + iBoostAmount);
				}
			}

			// The flash's second colour becomes the flavor colour. The first colour is 70% black
			// lerped 20% toward the flavor colour.
			cBlink = c;

			if (!bNoBlink)
			{
				SoG.Program.game._EntityMaster_AddWatcher(
					new PlayerFlashInColorsEffectWatcher(xView, Color.Lerp(Color.Black * .7f, c, .2f), cBlink), true);
			}

			// Egg and unknown flavors skip the notice.
			if (sStrength != "")
			{
				Color cBack = Color.Lerp(Color.Black, c, .04f);

				SoG.OutlineTextRenderComponent xText = new SoG.OutlineTextRenderComponent(sStrength, xStrFont, Vector2.Zero, c, cBack * .7f, new Vector2(.5f, .5f));
				// The notice shares the player's transform, so it is drawn at the player's
				// position, offset 22 upward.
				xText.xTransform = xView.xEntity.xTransform;
				xText.fVirtualHeight = 2f;
				xText.v2OffsetRenderPos.Y = -22;
				SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(xText);

				int i = this.iEaten;
				int iYDis = 13;
				// The second scoop (i = 1) of three flavors gives 25, 14 (13/2 truncates to 6),
				// 106 and 12.
				SoG.Program.game._EffectMaster_AddEffect(new SoG.ArbitraryNoticeEffect(xText, 12 + i * iYDis, 8 + i * iYDis / 2, 80 + (this.iFlavorsAtStart - i) * iYDis, 12));
			}

			if (txExtraEffect != null)
			{
				SoG.Program.game._EffectMaster_AddEffect(new SoG.NoticeImage(xView.xEntity.xTransform.v2Pos + new Vector2(0, -12), txExtraEffect, SoG.NoticeImage.ItemNoticeType.Immediate));
			}
		}

		public override void Update()
		{
			iCounter++;

			if (iState == 0)
			{
				// A scoop spawns when the counter reaches 40. Resetting it to 26 afterwards spaces
				// later scoops 14 frames apart.
				if (iCounter == 40)
				{
					// Key 0 is the resting scoop. Key 1 jumps to frame 6 and destroys the sprite
					// when it ends, and state 2 switches to it when a scoop is eaten.
					Dictionary<ushort, SoG.Animation> dxIceCreamAnim = new Dictionary<ushort, SoG.Animation>();

					dxIceCreamAnim[0] = new SoG.Animation(0, 1, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Heroes/Icecream/Scoop"), new Vector2(7, 11),
						4, 5, 17, 16, 0, 0, 19, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.UseAnimationDefault, true, false);

					dxIceCreamAnim[0 + 1] = new SoG.Animation(1, 1, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Heroes/Icecream/Scoop"), new Vector2(7, 11),
						4, 9, 17, 16, 0, 0, 19, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.UseAnimationDefault, true, false,
						new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.GoToFrame, 6)),
						new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.ToBeDestroyed, 1)));

					// The scoop count picks the next flavor, so scoops stack in list order and
					// lsFlavors needs at least one entry.
					string sFlavor = lsFlavors[lxIceCreamBalls.Count];

					SoG.SortedAnimated xAnim = SoG.SortedAnimated.CreateChameleon(xView.xEntity.xTransform.v2Pos, 0, dxIceCreamAnim);
					xAnim.bDestroyAtEnd = false;

					// Each scoop sits 5 higher than the one before. The third scoop (count 2)
					// lands at Y -24 and also gets a greater virtual height.
					xAnim.xRenderComponent.v2OffsetRenderPos = new Vector2(4, -14 - lxIceCreamBalls.Count * 5);
					SoG.AnimatedRenderComponent rcAnim = xAnim.xRenderComponent.AsAnimated();
					// Only the first three palette colours are copied from the flavor's palette
					// texture into the 36-slot replace array.
					rcAnim.av4ColorReplace = new Vector4[36];
					var ipp = new SoG.PlayerPalette.PaletteData("Standard", SoG.Program.game.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Heroes/Icecream/Palette/" + sFlavor));
					rcAnim.av4ColorReplace[0] = ipp.av4Palette[0];
					rcAnim.av4ColorReplace[1] = ipp.av4Palette[1];
					rcAnim.av4ColorReplace[2] = ipp.av4Palette[2];
					xAnim.xRenderComponent.fVirtualHeight = 2 + lxIceCreamBalls.Count;
					SoG.Program.game._EffectMaster_AddEffect(xAnim);
					lxIceCreamBalls.Add(xAnim);


					// The last scoop plays cue B and moves to state 1 with the counter reset.
					if (lxIceCreamBalls.Count >= lsFlavors.Count)
					{
						SoG.CAS.SoundSystem.PlayInterfaceCue("IceCreamBallB");
						this.iState = 1;
						this.iCounter = 0;
					}
					else
					{
						SoG.CAS.SoundSystem.PlayInterfaceCue("IceCreamBallA");
						this.iCounter = 26;
					}
				}
			}
			else if (iState == 1)
			{
				// The gobble starts 36 frames after the last scoop. Four frames later the loop
				// animation takes over and state 2 begins at counter 0.
				int iWindupTime = 36;
				if (iCounter == iWindupTime)
				{
					this.xView.xEntity.xRenderComponent.SwitchAnimation((ushort)SoG.SpriteName.Heroes_Action_Eat_Gobble, SoG.Animation.CancelOptions.IgnoreIfPlaying);
				}
				else if (iCounter == iWindupTime + 4)
				{
					this.xView.xEntity.xRenderComponent.SwitchAnimation((ushort)SoG.SpriteName.Heroes_Action_Eat_GobbleLoop, SoG.Animation.CancelOptions.IgnoreIfPlaying);
					this.iCounter = 0;
					this.iState = 2;
				}
			}
			else if (iState == 2)
			{
				int iFlavorTime = 8;
				int iEatTime = 16;

				// At frame 8 the top scoop plays its vanish animation and is removed from both
				// lists at the same index. Its flavor's effect is then applied without a flash.
				if (iCounter == iFlavorTime)
				{
					int idx = lxIceCreamBalls.Count - 1;
					lxIceCreamBalls[idx].xRenderComponent.AsAnimated().SwitchAnimation(0 + 1);
					lxIceCreamBalls.RemoveAt(idx);

					string sEffect = lsFlavors[idx];

					AddEffect(sEffect, true);
					this.lsFlavors.RemoveAt(idx);
				}
				// The cue is chosen after the removal above: A while scoops remain, B for the
				// final one.
				if (iCounter == iFlavorTime + 4)
				{
					if (lxIceCreamBalls.Count > 0)
					{
						SoG.CAS.SoundSystem.PlayInterfaceCue("IceCreamEatA");
					}
					else
					{
						SoG.CAS.SoundSystem.PlayInterfaceCue("IceCreamEatB");
					}
				}

				// At frame 16 the gobble loop restarts for the next scoop. With no scoops left,
				// the watcher enters state 3 instead, and iEaten is not advanced.
				if (iCounter == iEatTime)
				{
					if (lxIceCreamBalls.Count > 0)
					{
						this.xView.xEntity.xRenderComponent.SwitchAnimation((ushort)SoG.SpriteName.Heroes_Action_Eat_GobbleLoop, SoG.Animation.CancelOptions.RestartIfPlaying);
						this.iCounter = 0;
						this.iEaten++;
					}
					else
					{
						this.iState = 3;
						this.iCounter = 0;

						this.xView.xEntity.xRenderComponent.SwitchAnimation((ushort)SoG.SpriteName.Heroes_Action_Eat_StopEating, SoG.Animation.CancelOptions.RestartIfPlaying);
					}
				}
			}
			else if (iState == 3)
			{
				// Twenty frames after eating ends, the stop animation plays and the watcher flags
				// itself done.
				if (iCounter == 20)
				{
					this.xView.xEntity.xRenderComponent.SwitchAnimation((ushort)SoG.SpriteName.Heroes_Action_Eat_StopGobble, SoG.Animation.CancelOptions.RestartIfPlaying);
					this.bToBeDestroyed = true;
				}
			}
		}
	}
}
