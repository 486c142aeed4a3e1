/*
 * Runs a roguelike shop whose prices are taken from max HP. AddItem appends to parallel lists, so
 * one index refers to the same item in every list. For unsold items it also sets up a render
 * component, an interaction trigger that carries that index, and an equipment preview watcher.
 * BuyItem marks the index sold, hands over the item and raises the local player's max HP penalty
 * by the cost. The two static helpers charge a price by cost type and grant items that don't go
 * into the inventory.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using SoG;
using System;
using System.Collections.Generic;

namespace Bagmen {
	public class ShadierMerchantInRoguelikeBagman :Bagman {
		public void AddItem( ItemCodex.ItemTypes enType, int iCost, bool bBought, Microsoft.Xna.Framework.Vector2 v2ItemPos ) {
			this.lenItemsForSale.Add( enType );
			this.liItemCosts.Add( iCost );
			this.lbItemBought.Add( bBought );

			var rc = new StaticRenderComponent( ItemCodex.GetItemDescription( enType ).txDisplayImage, new TransformComponent( v2ItemPos ) );
			// An item already bought gets a render component that is never registered, so it stays
			// hidden but still takes its slot.
			if( !bBought ) {
				Program.game.xRenderMaster.RegisterSortedRenderComponent( rc );
			}
			this.lrcItemRCs.Add( rc );


			if( !bBought ) {

				const FlagCodex.FlagID enFlag = FlagCodex.FlagID._RoguelikeRUN_ShadierMerchant_LookItem;

				FlagInteractionTrigger trigger;
				trigger = Program.game._EntityMaster_AddDynamicEnvironment( DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, v2ItemPos ) as FlagInteractionTrigger;
				// The byte passed is this item's index in the lists, which is Count - 1 right
				// after adding.
				trigger.SetInfo( new BoxCollider( (int)v2ItemPos.X - 15, (int)v2ItemPos.Y - 10, 30, 45 ), 0, enFlag, (byte)( this.lenItemsForSale.Count - 1 ) );
				trigger.bClientForwardOnly = false;

				this.lxFlagTriggers.Add( trigger );

				var wt = Program.game._EntityMaster_AddWatcher( new Watchers.ShowEquipPreviewOnProximityWatcher( enType, new Rectangle( (int)v2ItemPos.X - 12, (int)v2ItemPos.Y - 10, 24, 50 ), v2ItemPos + new Vector2( 0f, -110f ) ) ) as Watchers.ShowEquipPreviewOnProximityWatcher;
				this.lxWatchers.Add( wt );

			}else{
				// Null placeholders keep the lists aligned for items that were already bought.
				lxWatchers.Add( null );
				lxFlagTriggers.Add( null );
			
			}
		}
		public void SetToSoldOut( int iIndex ) {
			// Hides the sprite and empties the preview area, so the preview no longer appears.
			lbItemBought[iIndex] = true;
			lrcItemRCs[iIndex].Unregister();
			lxWatchers[iIndex].recCollider = Rectangle.Empty;
		}
		public void BuyItem( int iIndex ) {
			if( lbItemBought[iIndex] ) {
				return;
			}


			// The slot is marked sold first, so a repeated call for this index returns at the
			// check above.
			this.SetToSoldOut( iIndex );

			// add item cost as max hp reduction

			if( lenItemsForSale[iIndex] == ItemCodex.ItemTypes._KeyItem_TimeshiftCrystal ) {
				if( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client ) {
					Program.game._RogueLike_ArmTimeCrystal( true );
				} else {
					Program.game._RogueLike_ClientRequestTimeCrystal();
				}
			}


			Program.game._Item_PickUp( lenItemsForSale[iIndex], CAS.LocalPlayer, true );			
			// Moves the trigger's collider far out of the room before flagging the trigger for
			// destruction.
			lxFlagTriggers[iIndex].colInteractCollider.xLocalTransform.v2Pos = new Vector2( 1000f, 10000f );
			lxFlagTriggers[iIndex].bToBeDestroyed = true;

			Program.game._Item_CreateItemGetWatcher( CAS.LocalPlayer, lenItemsForSale[iIndex] );

			// Uses float division: a cost of 30 with multiplier 1.5 gives 20. Math.Round rounds
			// halves to even, so 12.5 becomes 12.
			int iExtraMaxHPPenalty = (int)Math.Round((double)( this.liItemCosts[iIndex] / CAS.LocalPlayer.xEntity.xBaseStats.fMaxHPMultiplier ) );
			int iOld = Program.game._Player_GetCurrentMaxHPPenalty( CAS.LocalPlayer );
			Program.game._Player_SetCurrentMaxHPPenalty( CAS.LocalPlayer, iOld + iExtraMaxHPPenalty );

			Program.game.xSoundSystem.PlayInterfaceCue( "Buy_item" );

			if( CAS.RecordingReplay != null ) {
				CAS.RecordingReplay.RecordShadierMerchantItemBuy( (byte)iIndex );
			}


			// small bandaid here
			Program.game.xGameSessionData.hsActiveStringFlags.Add( "shm" + ( iIndex + 1 ) );

		}
		/// <summary>
		/// Takes a price from the local player: gold from the inventory, max HP as a penalty
		/// divided by the max HP multiplier (as in BuyItem).
		/// </summary>
		public static void SubtractAppropriateResource( CostType enCostType, int iCost ) {
			PlayerView xView = CAS.LocalPlayer;
			if( enCostType == CostType.Gold ) {
				xView.xInventory.SubtractMoney( iCost );
			} else if( enCostType == CostType.MaxHP ) {
				int iExtraMaxHPPenalty = (int)Math.Round((double)( iCost / xView.xEntity.xBaseStats.fMaxHPMultiplier ) );
				Program.game._Player_SetCurrentMaxHPPenalty( xView, Program.game._Player_GetCurrentMaxHPPenalty( xView ) + iExtraMaxHPPenalty );
			}
		}
		/// <summary>
		/// Grants the items that are not picked up as inventory items: skill points, talent points,
		/// and the time crystal (armed by the host, requested by a client, as in BuyItem).
		/// </summary>
		public static void HandleUnusualItemBuy( ItemCodex.ItemTypes enItem ) {
			PlayerView xView = CAS.LocalPlayer;
			if( enItem == ItemCodex.ItemTypes._KeyItem_TimeshiftCrystal ) {
				if( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client ) {
					Program.game._RogueLike_ArmTimeCrystal( true );
				} else {
					Program.game._RogueLike_ClientRequestTimeCrystal();
				}
				// After arming or requesting, the crystal is also picked up like a normal item.
				Program.game._Item_PickUp( enItem, xView, true );
				return;
			}
			if( enItem == ItemCodex.ItemTypes._Special_GoldSkillPointPickup ) {
				xView.xViewStats.iSkillPointsGold += 1;
				foreach( var kvp in xView.xViewStats._denbySkills ) {
					// Quick level is offered only if some entry in _denbySkills has a value of 5
					// or more.
					if( kvp.Value >= 5 ) {
						xView.xGUIStuff.iQuickLevelGo = 1;
						xView.xGUIStuff.bCanQuickLevel = true;
						break;
					}
				}
				return;
			}
			// Any other item counts as talent points: 3 for the three-talents blessing and 1
			// otherwise. Quick level is always enabled here.
			xView.xViewStats.iTalentPoints += (ushort)( enItem == ItemCodex.ItemTypes._ArcadiaBlessings_ThreeTalents ? 3 : 1 );
			xView.xGUIStuff.iQuickLevelGo = 1;
			xView.xGUIStuff.bCanQuickLevel = true;
		}
		/// <summary>
		/// Parallel lists indexed by item slot; AddItem appends one entry to each.
		/// </summary>
		public List<ItemCodex.ItemTypes> lenItemsForSale = new List<ItemCodex.ItemTypes>();
		public List<int> liItemCosts = new List<int>();
		public List<bool> lbItemBought = new List<bool>();
		public List<StaticRenderComponent> lrcItemRCs = new List<StaticRenderComponent>();
		public List<FlagInteractionTrigger> lxFlagTriggers = new List<FlagInteractionTrigger>();
		public List<Watchers.ShowEquipPreviewOnProximityWatcher> lxWatchers = new List<Watchers.ShowEquipPreviewOnProximityWatcher>();


		public byte byCurrentIndex;
	}
}
