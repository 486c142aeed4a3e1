/*
 * Handles a one-shot chest that hands out a region key. InteractedWith marks it opened, stores the
 * opener and relays the open like the other chests. 20 updates later a host or local game calls
 * Claim for the opener, raises the local player's key count for enRegion and runs the flag
 * trigger. Claim plays the pickup cue, shows the key item and adds the flag; on a server it also
 * sends message type 0 with the opener's connection ID, which clients handle in
 * OnAdvancedNetworkMessage.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace SoG
{
	public class RegionKeyChest : InteractableDynamic
	{
		public Level.WorldRegion enRegion;
		public FlagCodex.FlagID enFlagToTrigger;

		public bool bHasBeenOpened = false;
		public int iOpenDelayLol = 0;

		public PlayerView xViewToReward;
		public void SetInfo(Level.WorldRegion enRegion, FlagCodex.FlagID enFlagToTrigger)
		{
			// Both values are stored before CheckAgainstFlag runs, so a chest whose flag is
			// already active starts opened.
			this.enRegion = enRegion; this.enFlagToTrigger = enFlagToTrigger; this.CheckAgainstFlag(enFlagToTrigger);
		}


		public void Claim(PlayerView xView)
		{
			Program.GetTheGame().xSoundSystem.PlayCue("Itempickup", xView.xEntity.xTransform.v2Pos);
			// Clients pass an extra false to the item-get watcher; hosts use the default form.
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
			{
				Program.GetTheGame()._Item_CreateItemGetWatcher(xView, ItemCodex.ItemTypes._KeyItem_Key, 80, 0);
			}
			else
				Program.GetTheGame()._Item_CreateItemGetWatcher(xView, ItemCodex.ItemTypes._KeyItem_Key, 80, 0, false);

			Program.GetTheGame().xGameSessionData.henActiveFlags.Add(enFlagToTrigger);

			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
			{
				// Layout is a type byte followed by a 64-bit connection ID, the order that
				// OnAdvancedNetworkMessage reads them in.
				OutMessage om = this.CreateMessage();
				om.Write((byte)0);
				om.Write(xView.iConnectionIdentifier);
				this.SendMessage(om);
			}
		}

		public override void OnAdvancedNetworkMessage(InMessage msg)
		{
			byte byType = msg.ReadByte();
			if (byType == 0)
			{
				// Every receiving client raises its own key count for the region, whichever player
				// opened the chest; a missing entry starts at 1.
				if (Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys.ContainsKey(this.enRegion))
				{
					Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys[this.enRegion]++;
				}
				else
					Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys[this.enRegion] = 1;
				long id = msg.ReadInt64();

				// Only the opener's own machine runs Claim, so only it shows the key and adds the
				// flag.
				if (id == Program.game.xLocalPlayer.iConnectionIdentifier)
					Claim(Program.GetTheGame().dixPlayers[id]);
			}
		}

		public override void Update()
		{
			if (this.iOpenDelayLol > 0)
			{
				this.iOpenDelayLol++;
			}
			// Starting from the 1 set by InteractedWith, this is reached after 19 updates.
			if (this.iOpenDelayLol == 20)
			{
				Game1 theGame = Program.GetTheGame();
				// Clients only mark the chest opened here; their key and flag arrive through the
				// server's type 0 message.
				if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
				{
					Claim(xViewToReward);
					if (Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys.ContainsKey(this.enRegion))
					{
						Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys[this.enRegion]++;
					}
					else
						Program.GetTheGame().xLocalPlayer.xJournalInfo.denbyKeys[this.enRegion] = 1;

					theGame.xGameSessionData.henActiveFlags.Add(enFlagToTrigger);
					theGame._Trigger_HandleTriggerEvent(this.enFlagToTrigger);
				}
				this.bHasBeenOpened = true;



			}
		}

		public void CheckAgainstFlag(FlagCodex.FlagID enFlag)
		{
			if (Program.GetTheGame().xGameSessionData.henActiveFlags.Contains(enFlag))
			{
				this.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
				this.bHasBeenOpened = true;
			}
		}

		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
		{
		}

		public override void InteractedWith(PlayerView xThisView)
		{
			// Unlike the other chests, there is no distance or render-pass gate before opening.
			if (!this.bHasBeenOpened)
			{


				this.bHasBeenOpened = true;

				Game1 game = Program.GetTheGame();
				xViewToReward = xThisView;
				this.iOpenDelayLol++;
				this.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
				this.enCategory = DynamicEnvironmentCodex.ObjectCategories.General;
				Program.GetTheGame().xSoundSystem.PlayCue("Chest_open", this.xTransform.v2Pos);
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
