/*
 * Works like a one-shot chest that also serves as a blessing shrine. Update can open it by
 * proximity, calling InteractedWith for players within range. It then counts frames from the open
 * and, at 96, shows a longer-lasting item notice and grants the reward. When bGrantLocally is set,
 * blessing item types are handled specially: skill and talent points, a heal scaled by max HP,
 * experience for all players, or a burst of coin items spawned at the chest. The flag trigger,
 * loot drop, hit broadcast and floor-position record follow, as in the ordinary chest path.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace SoG
{
	public class ElmevoStatueChest : InteractableDynamic
	{
		public ItemCodex.ItemTypes enMainDrop = ItemCodex.ItemTypes.Null;
		public ushort iAmount = 1;
		public FlagCodex.FlagID enFlagID;
		public byte byFlagSub = 254;
		public bool bAddPlayerNumberOfOpenerToSubFlag = false;

		public Vector3 v3FloorAndPosition = Vector3.Zero;

		public bool bDoNotRunFlag = false;

		public RenderMaster.PlayfieldRenderPass enCantOpenAt = RenderMaster.PlayfieldRenderPass.None;

		public int iMoneys = 0;

		public bool bGrantAll = false;
		public bool bHideItem = false;
		public bool bGrantLocally = false;

		public bool bHasBeenOpened = false;

		public bool bGiveToServer = false;

		/// <summary>
		/// Pending-reward frame counter: 0 is idle, InteractedWith moves it to 1, and Update adds 1
		/// per call after that until the fixed value 96 is reached.
		/// </summary>
		public int iOpenDelayLol = 0;
		public PlayerView xViewToReward;

		/// <summary>
		/// When above zero, every player must stand within this distance for an interaction to
		/// count.
		/// </summary>
		public float fGatherFriends = 0f;
		/// <summary>When above zero, a player this close opens the chest.</summary>
		public float fAutoOpenDistance = 0f;

		public override void Update()
		{
			// Proximity opening applies to ElmevoBlessingChest objects, which use 65 when no
			// distance is set, and to any chest with fAutoOpenDistance above zero.
			if(this.enType == DynamicEnvironmentCodex.ObjectTypes.ElmevoBlessingChest || this.fAutoOpenDistance > 0f)
			{
				float fRange = this.fAutoOpenDistance > 0f ? this.fAutoOpenDistance : 65f;
				foreach (var kvp in Program.game.dixPlayers)
				{
					if (Vector2.Distance(this.xTransform.v2Pos, kvp.Value.xEntity.xTransform.v2Pos) < fRange)
					{
						// The first call that passes the gating checks marks the chest opened, so
						// later calls here and in later frames do nothing; the first qualifying
						// player in dixPlayers order becomes the one rewarded.
						this.InteractedWith(kvp.Value);
					}
				}
			}

			// When the open happens in the loop above, the counter goes from 1 to 2 within the
			// same update.
			if (this.iOpenDelayLol > 0)
			{
				this.iOpenDelayLol++;
			}
			// The reward fires when the counter equals 96; unlike the ordinary chest there is no
			// field to change this delay.
			if (this.iOpenDelayLol == 96)
			{
				Game1 theGame = Program.GetTheGame();
				if (this.enMainDrop != ItemCodex.ItemTypes.Null)
				{
					if (!this.bHideItem)
					{
						IEffect ieff = theGame._EffectMaster_AddEffect(new NoticeImage(this.xTransform.v2Pos + new Vector2(0f, 0.5f), this.enMainDrop, NoticeImage.ItemNoticeType.TreasureChest));
						ieff.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
						// After the height and offset copy, the casts below push the notice's
						// finish and fade frames 300 later and set its fade-in to run from frame
						// 10 to frame 20.
						ieff.xRenderComponent.v2OffsetRenderPos += this.xRenderComponent.v2OffsetRenderPos;
						(ieff as NoticeImage).iFinishFrame += 300;
						(ieff as NoticeImage).iFadeFrame += 300;
						(ieff as NoticeImage).iFadeInFrame = 10;
						(ieff as NoticeImage).iFadeInFinishFrame = 20;
						// Blessing chests raise the notice by 49 and shift it right by 1, on top
						// of the copied offset.
						if (this.enType == DynamicEnvironmentCodex.ObjectTypes.ElmevoBlessingChest)
						{
							ieff.xRenderComponent.v2OffsetRenderPos.Y -= 49;
							ieff.xRenderComponent.v2OffsetRenderPos.X += 1;
						}

					}
					if (iMoneys > 0)
					{
						Program.game.xSoundSystem.PlayInterfaceCue("Buy_item");
					}
					if (this.enMainDrop != ItemCodex.ItemTypes.INVISIBLE)
					{
						// The blessing branches are reached only with bGrantLocally, and each
						// applies to this machine's own local player rather than to xViewToReward.
						if (this.bGrantLocally)
						{
							if (this.enMainDrop == ItemCodex.ItemTypes._ArcadiaBlessings_GoldSkillPoint)
							{
								theGame.xLocalPlayer.xViewStats.iSkillPointsGold += 1;
								// Quick-level is enabled only if some skill already has a value of
								// 5 or more; the loop stops at the first such skill.
								foreach (var kvp in theGame.xLocalPlayer.xViewStats._denbySkills)
								{
									if (kvp.Value >= 5)
									{
										theGame.xLocalPlayer.xGUIStuff.iQuickLevelGo = 1;
										theGame.xLocalPlayer.xGUIStuff.bCanQuickLevel = true;
										break;
									}
								}
							}
							else if (this.enMainDrop == ItemCodex.ItemTypes._ArcadiaBlessings_Heal)
							{
								// Heals 40% of max HP, e.g. 100 max HP gives 40, and 30% more for
								// each bonus below.
								float healFraction = 0.40f;

								if (CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Treat_BetterHealing))
									healFraction += 0.30f;

								if (CAS.WorldRogueLikeData.byCatalystsEquipped < 2)
									healFraction += 0.30f;
								// With both bonuses the fraction is 1.0, so 100 max HP heals 100.
								// The product is truncated by the int cast before being narrowed
								// to ushort.
								int num = (int)(CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP * healFraction);

								// A host or local game heals directly; a client sends the amount
								// to the server instead.
								if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
									theGame._Player_Heal(CAS.LocalPlayer, (ushort)num);
								else
								{
									OutMessage om = theGame._Network_CreateMessage();
									om.Write((byte)51);
									om.Write((ushort)num);
									theGame._Network_SendMessage(om, 17, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
								}

							}
							else if (this.enMainDrop == ItemCodex.ItemTypes._ArcadiaBlessings_Level)
							{
								// Only a non-client grants, giving 10000 EXP to all players under
								// the Boss category; on a client this blessing does nothing here.
								if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
									theGame._Player_GrantEXPToAll(10000, EnemyDescription.Category.Boss);
							}
							else if (this.enMainDrop == ItemCodex.ItemTypes._ArcadiaBlessings_ThreeTalents)
							{
								// Adds three talent points and raises the quick-level prompt.
								theGame.xLocalPlayer.xViewStats.iTalentPoints += 3;
								theGame.xLocalPlayer.xGUIStuff.iQuickLevelGo = 1;
								theGame.xLocalPlayer.xGUIStuff.bCanQuickLevel = true;
							}
							else if (enMainDrop == ItemCodex.ItemTypes._Special_TalentOrbPickup)
							{
								// Same as the three-talent blessing, but with a single point.
								theGame.xLocalPlayer.xViewStats.iTalentPoints += 1;
								theGame.xLocalPlayer.xGUIStuff.iQuickLevelGo = 1;
								theGame.xLocalPlayer.xGUIStuff.bCanQuickLevel = true;
							}
							else if (this.enMainDrop == ItemCodex.ItemTypes._ArcadiaBlessings_TonsOfGold)
							{
								Program.game.xSoundSystem.PlayInterfaceCue("Buy_item");
								// Starts at 500 and grows by 400 per floor past the first: floor 3
								// gives 500 + 2 * 400 = 1300.
								int goldWorth = 500 + (CAS.RogueLikeSession.iCurrentFloor - 1) * 400;

								// Skips the coin spawn when the value is not positive, as on very
								// low floor numbers.
								if (goldWorth > 0)
								{
									int iSmallSilvers = 0;
									int iBigSilvers = 0;
									int iSmallGolds = 0;

									// Each pass takes 20 for a small gold while above 25, then 10
									// for a big silver while above 10, and moves the rest (at most
									// 10) into small silvers one by one. For 500: after 16 passes
									// the value is 20, with 16 golds and 16 big silvers; the next
									// pass takes one more big silver to reach 10 and then adds 10
									// small silvers, so 320 + 170 + 10 = 500.
									while (goldWorth > 0)
									{
										if (goldWorth > 25)
										{
											iSmallGolds++;
											goldWorth -= 20;
										}

										if (goldWorth > 10)
										{
											iBigSilvers++;
											goldWorth -= 10;
										}
										if (goldWorth <= 10)
										{
											iSmallSilvers += goldWorth;
											goldWorth = 0;
										}
									}

									// Each coin is a separate item entity at the chest, with a
									// random velocity in [-2, 2) on each axis and iDenyGravity set
									// to 20.
									for (int i = 0; i < iSmallSilvers; i++)
									{
										Item gio2 = theGame._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallSilver, this.xTransform.v2Pos, this.xRenderComponent.fVirtualHeight, this.xCollisionComponent.ibitCurrentColliderLayer, new Vector2((float)(CAS.RandomInLogic.NextDouble() * 4.0) - 2f, (float)(CAS.RandomInLogic.NextDouble() * 4.0) - 2f));
										gio2.iDenyGravity = 20;
									}
									for (int i = 0; i < iBigSilvers; i++)
									{
										Item gio2 = theGame._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_BigSilver, this.xTransform.v2Pos, this.xRenderComponent.fVirtualHeight, this.xCollisionComponent.ibitCurrentColliderLayer, new Vector2((float)(CAS.RandomInLogic.NextDouble() * 4.0) - 2f, (float)(CAS.RandomInLogic.NextDouble() * 4.0) - 2f));
										gio2.iDenyGravity = 20;
									}
									for (int i = 0; i < iSmallGolds; i++)
									{
										Item gio2 = theGame._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallGold, this.xTransform.v2Pos, this.xRenderComponent.fVirtualHeight, this.xCollisionComponent.ibitCurrentColliderLayer, new Vector2((float)(CAS.RandomInLogic.NextDouble() * 4.0) - 2f, (float)(CAS.RandomInLogic.NextDouble() * 4.0) - 2f));
										gio2.iDenyGravity = 20;
									}
								}
							}
							else if (iMoneys == 0)
								theGame._Item_PickUp(this.enMainDrop, theGame.xLocalPlayer, this.iAmount);
							else
								theGame._Money_AddToView(theGame.xLocalPlayer, iMoneys);
						}
						else if (theGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
						{
							if (this.bGiveToServer)
							{
								if (iMoneys == 0)
									theGame._Item_PickUp(this.enMainDrop, CAS.LocalPlayer, this.iAmount);
								else
									theGame._Money_AddToView(CAS.LocalPlayer, iMoneys);
							}
							else if (!this.bGrantAll)
							{
								if (iMoneys == 0)
									theGame._Item_PickUp(this.enMainDrop, this.xViewToReward, this.iAmount);
								else
									theGame._Money_AddToView(this.xViewToReward, iMoneys);
							}
							else
							{
								foreach (PlayerView pv in theGame.dixPlayers.Values)
								{
									if (iMoneys == 0)
										theGame._Item_PickUp(this.enMainDrop, pv, this.iAmount);
									else
										theGame._Money_AddToView(pv, iMoneys);
								}
							}
						}
					}
				}
				if (!bDoNotRunFlag)
				{
					byte bySubBonus = 0;
					if (bAddPlayerNumberOfOpenerToSubFlag)
						bySubBonus = this.xViewToReward.xEntity.byPlayerNumberOnServer;
					// The byte cast wraps past 255, so byFlagSub plus the opener's number is taken
					// modulo 256.
					Program.GetTheGame()._Trigger_HandleTriggerEvent(this.enFlagID, (byte)(this.byFlagSub + bySubBonus));
					theGame.xGameSessionData.henActiveFlags.Add(this.enFlagID);
				}
				theGame._DynamicEnvironment_DropLoot(this);
				theGame._DynamicEnvironment_SendOnHit(this.iID);
				this.bHasBeenOpened = true;

				// Left unset, this records Vector3.Zero.
				theGame.xGameSessionData.xRogueLikeSession.lv3OpenedChests.Add(v3FloorAndPosition);
			}
		}

		/// <summary>
		/// Shows animation 2 and marks the chest opened when the flag is already active, leaving
		/// the counter at 0 so no reward runs.
		/// </summary>
		public void CheckAgainstFlag(FlagCodex.FlagID enFlag)
		{
			if (Program.GetTheGame().xGameSessionData.henActiveFlags.Contains(enFlag))
			{
				this.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);

				this.bHasBeenOpened = true;
			}
		}


		/// <summary>
		/// Attacks have no effect on this chest.
		/// </summary>
		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
		{
		}

		public override void InteractedWith(PlayerView xThisView)
		{
			// Any single player farther than fGatherFriends cancels the interaction, including the
			// proximity calls from Update.
			if (fGatherFriends > 0f)
			{
				bool bSomeonelooksGood = true;
				foreach (var kvp in Program.game.dixPlayers)
				{
					if (Vector2.Distance(this.xTransform.v2Pos, kvp.Value.xEntity.xTransform.v2Pos) > fGatherFriends)
					{
						bSomeonelooksGood = false;
					}
				}
				if (!bSomeonelooksGood)
					return;
			}
			// Refuses to open while the current playfield pass equals enCantOpenAt; None disables
			// the check.
			if (enCantOpenAt != RenderMaster.PlayfieldRenderPass.None)
			{
				if (RenderMaster.enPlayfieldPassOne == enCantOpenAt)
				{
					return;
				}
			}

			if (!this.bHasBeenOpened)
			{
				// Plays a non-positional interface cue instead of the positional chest sound used
				// by the ordinary chest.
				Program.game.xSoundSystem.PlayInterfaceCue("BlessingShrine");

				// Set first so the repeated proximity calls from Update fall through.
				this.bHasBeenOpened = true;

				Game1 game = Program.GetTheGame();
				xViewToReward = xThisView;
				this.iOpenDelayLol++;
				this.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				this.enCategory = DynamicEnvironmentCodex.ObjectCategories.General;
				// There is no bSendInteraction switch here: every networked game relays the open,
				// with the client sending to the server and the server forwarding to the other
				// remote players.
				if (game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.LocalOnly)
				{
					if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client && game.xLocalPlayer == xThisView)
					{
						byte byType = 42;
						OutMessage om = game._Network_CreateMessage();
						om.Write(byType);
						om.Write(this.iID);
						game._Network_SendMessage(om, 13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
					}
					else if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
					{
						foreach (var kvpDude in game.dixPlayers)
						{
							if (kvpDude.Value != game.xLocalPlayer && kvpDude.Value != xThisView)
							{
								OutMessage om = game._Network_CreateMessage();
								om.Write((byte)43);
								om.Write(iID);
								om.Write(xThisView.iConnectionIdentifier);
								game._Network_SendMessage(om, kvpDude.Value, 13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
							}
						}
					}
				}
			}
		}
	}
}
