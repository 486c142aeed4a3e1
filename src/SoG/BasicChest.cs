/*
 * Models a chest that opens once and pays out a few frames later. InteractedWith runs the gating
 * checks, marks the chest opened, stores the opener in xViewToReward, starts the iOpenDelayLol
 * counter and relays the open over the network. Update advances that counter each frame. When the
 * counter reaches iItemAppearsAfter, Update shows the item notice, grants the item or money, runs
 * the flag trigger, drops loot and records the chest's floor position. CheckAgainstFlag and
 * SetToOpened put the chest straight into the opened state without starting the counter, so no
 * reward follows.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace SoG
{
	public class BasicChest : InteractableDynamic
	{
		public ItemCodex.ItemTypes enMainDrop = ItemCodex.ItemTypes.Null;
		public ushort iAmount = 1;
		public FlagCodex.FlagID enFlagID;
		/// <summary>
		/// Sub-value passed with enFlagID to the trigger handler; the opener's player number is
		/// added to it when bAddPlayerNumberOfOpenerToSubFlag is set.
		/// </summary>
		public byte byFlagSub = 254;
		public bool bAddPlayerNumberOfOpenerToSubFlag = false;

		public RogueLikeMode.Chaos_UpgradePlate xChaosUpgrade = null;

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
		/// per call after that, so it matches iItemAppearsAfter on one update only and the payout
		/// runs once.
		/// </summary>
		public int iOpenDelayLol = 0;
		/// <summary>
		/// Keep this at 2 or more: the counter is increased before the comparison, so a value of 1
		/// is already passed on the first update, and 0 equals the idle counter on every update.
		/// </summary>
		public int iItemAppearsAfter = 20;
		public bool bSendInteraction = true;
		public PlayerView xViewToReward;

		/// <summary>
		/// When above zero, every player must stand within this distance for an interaction to
		/// count; 0 turns the check off.
		/// </summary>
		public float fGatherFriends = 0f;

		public override void Update()
		{
			if (this.iOpenDelayLol > 0)
			{
				this.iOpenDelayLol++;
			}
			if (this.iOpenDelayLol == this.iItemAppearsAfter)
			{
				Game1 theGame = Program.GetTheGame();
				// Null means no main drop: no notice and no grant, but the flag, loot and
				// bookkeeping below still run.
				if (this.enMainDrop != ItemCodex.ItemTypes.Null)
				{
					if (!this.bHideItem)
					{
						IEffect ieff = theGame._EffectMaster_AddEffect(new NoticeImage(this.xTransform.v2Pos + new Vector2(0f, 0.5f), this.enMainDrop, NoticeImage.ItemNoticeType.TreasureChest));
						// Copies the chest's height and adds its render offset so the notice is
						// drawn where the chest is drawn.
						ieff.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
						ieff.xRenderComponent.v2OffsetRenderPos += this.xRenderComponent.v2OffsetRenderPos;

					}
					if (iMoneys > 0)
					{
						Program.game.xSoundSystem.PlayInterfaceCue("Buy_item");
					}
					// INVISIBLE skips the grant while still showing the notice above unless
					// bHideItem is set.
					if (this.enMainDrop != ItemCodex.ItemTypes.INVISIBLE)
					{
						// A local grant runs on whichever machine runs this update; otherwise only
						// a non-client grants, so a client grants nothing in this branch.
						if (this.bGrantLocally)
						{
							// A chaos upgrade takes precedence over both the money and the item
							// grant.
							if (xChaosUpgrade != null)
							{
								RogueLikeMode.Chaos_UpgradePlate.Activate(xChaosUpgrade, CAS.LocalPlayer);
							}
							else if (iMoneys == 0)
							{
								theGame._Item_PickUp(this.enMainDrop, theGame.xLocalPlayer, this.iAmount);
							}
							else
								theGame._Money_AddToView(theGame.xLocalPlayer, iMoneys);
						}
						else if (theGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
						{
							// bGiveToServer rewards the host's own player, bGrantAll rewards every
							// entry of dixPlayers, and otherwise the opener stored by
							// InteractedWith is rewarded; in each case a nonzero iMoneys gives
							// money instead of the item.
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
					// The sum is cast back to byte and wraps past 255: byFlagSub 254 with player
					// number 2 gives 256, passed as 0.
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


		public void SetToOpened()
		{
			this.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
			this.bHasBeenOpened = true;
		}

		/// <summary>
		/// Attacks have no effect on this chest.
		/// </summary>
		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
		{
		}

		public override void InteractedWith(PlayerView xThisView)
		{
			// Any single player farther than fGatherFriends cancels the whole interaction, and the
			// chest stays closed so it can be tried again.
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
				// Set first so any later interaction, including other players in the same frame,
				// falls through.
				this.bHasBeenOpened = true;

				Game1 game = Program.GetTheGame();
				xViewToReward = xThisView;
				this.iOpenDelayLol++;
				this.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				this.enCategory = DynamicEnvironmentCodex.ObjectCategories.General;
				Program.GetTheGame().xSoundSystem.PlayCue("Chest_open", this.xTransform.v2Pos);
				// Only the opening client tells the server, and the server forwards the chest ID
				// and the opener's connection ID to every other remote player. A local-only game,
				// or bSendInteraction set to false, sends nothing.
				if (this.bSendInteraction && game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.LocalOnly)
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
