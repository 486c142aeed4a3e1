/*
 * Pays out a chest's reward some frames after it is opened. InteractedWith applies the distance
 * and render-pass gates, marks the chest opened, remembers the opener and starts the iOpenDelayLol
 * counter, and on a server it relays the interaction to the other players. Update advances that
 * counter and, when it reaches 32, grants the drop, runs the chest's flag and records its
 * position. CheckAgainstFlag reads the same active flag set to mark chests that were already
 * opened.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;


namespace SoG
{
    public class LoodChest : InteractableDynamic
    {
        
        
        public ItemCodex.ItemTypes enMainDrop = ItemCodex.ItemTypes.Null;
        /// <summary>
        /// Quantity passed to _Item_PickUp when the chest grants an item rather than money.
        /// </summary>
        public ushort iAmount = 1;
        public bool bAddPlayerNumberOfOpenerToSubFlag = false;
        /// <summary>
        /// Base sub value for the trigger flag. The opener's server player number may be added and
        /// the sum cast to byte, so in the default unchecked context 254 plus 3 wraps to 1.
        /// </summary>
        public byte byFlagSub = 254; 
        public FlagCodex.FlagID enFlagID;
        public bool bDoNotRunFlag = false;
        /// <summary>
        /// The chest can't be opened while RenderMaster.enPlayfieldPassOne equals this pass.
        /// Nothing turns the check off.
        /// </summary>
        public RenderMaster.PlayfieldRenderPass enCantOpenAt = RenderMaster.PlayfieldRenderPass.Nothing;
        /// <summary>
        /// When positive, Update adds this money to the local player instead of picking up
        /// enMainDrop, and plays the purchase cue.
        /// </summary>
        public int iMoneys = 0;
        public bool bGrantAll = false;
        public bool bHideItem = false;
        public bool bGrantLocally = false;
        public bool bHasBeenOpened = false;
        public bool bGiveToServer = false;
        /// <summary>
        /// Zero means not opening yet. InteractedWith raises it to 1, and from then on Update
        /// increments it.
        /// </summary>
        public int iOpenDelayLol = 0;
        public PlayerView xViewToReward = null;
        /// <summary>
        /// Radius within which every player must stand for the chest to open. Zero or less turns
        /// the check off.
        /// </summary>
        public float fGatherFriends;
        public Vector3 v3FloorAndPosition = Vector3.Zero;

        public override void Update()
        {
            // The counter keeps rising past 32, so the reward block runs once. Starting from 1, it
            // reaches 32 on the 31st Update after the interaction.
            if (iOpenDelayLol > 0)
            {
                iOpenDelayLol++;
            }
            if (iOpenDelayLol == 32)
            {
                Game1 game = Program.GetTheGame();
                // A pin ball left with a Null drop spawns a watcher for a random pin, given the
                // chest's and the local player's positions.
                if (enType == DynamicEnvironmentCodex.ObjectTypes.LoodBall_Pin && enMainDrop == ItemCodex.ItemTypes.Null)
                {
                    game._EntityMaster_AddWatcher(new Watchers.PinSpawned(game._RogueLike_GetRandomPin(),
                                                                           xTransform.v2Pos,
                                                                           CAS.LocalPlayer.xEntity.xTransform.v2Pos),
                                                  true);
                }
                else if (enMainDrop != ItemCodex.ItemTypes.Null)
                {
                    if (!bHideItem)
                    {
                        // The notice sits 0.5 below the chest on y and copies its height and
                        // render offset. Its finish and fade frames are pushed 180 later.
                        IEffect xEf = game._EffectMaster_AddEffect(new NoticeImage(xTransform.v2Pos + new Vector2(0f, 0.5f), enMainDrop, NoticeImage.ItemNoticeType.TreasureChest));
                        xEf.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        xEf.xRenderComponent.v2OffsetRenderPos += xRenderComponent.v2OffsetRenderPos;
                        ((NoticeImage)xEf).iFinishFrame += 180;
                        ((NoticeImage)xEf).iFadeFrame += 180;
                    }
                    
                    if (iMoneys > 0)
                        Program.game.xSoundSystem.PlayInterfaceCue("Buy_item");
                    // INVISIBLE drops skip every grant below but still run the flag, loot and
                    // opened-chest steps.
                    if (enMainDrop != ItemCodex.ItemTypes.INVISIBLE)
                    {
                        if (enMainDrop == ItemCodex.ItemTypes._Special_TalentOrbPickup)
                        {
                            // A talent orb adds one talent point and sets the quick-level fields
                            // in the local player's GUI state.
                            game.xLocalPlayer.xViewStats.iTalentPoints++;
                            game.xLocalPlayer.xGUIStuff.iQuickLevelGo = 1;
                            game.xLocalPlayer.xGUIStuff.bCanQuickLevel = true;
                        }
                        else if (enMainDrop == ItemCodex.ItemTypes._ArcadiaBlessings_LoodGold)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Buy_item");
                            CAS.LocalPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste);
                            bool bFullBag = CAS.LocalPlayer.xEntity.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.WealthPotion);
                            // Gold lood pays floor times 240 in coins, and a floor of zero or less
                            // pays nothing.
                            int iMoeny = CAS.RogueLikeSession.iCurrentFloor * 240;

                            if (iMoeny > 0)
                            {
                                int siLittle = 0;
                                int siMed = 0;
                                int siBig = 0;

                                // Each pass takes 20 for a gold coin while over 25, then 10 for a
                                // big silver while over 10, and turns a remainder of 10 or less
                                // into that many small silvers. For floor 1, 240 drops by 30 over
                                // seven passes to 30, and the eighth pass gives a last gold and 10
                                // small silvers: 8 gold, 7 big silver, 10 small silver.
                                while (iMoeny > 0)
                                {                                    
                                    if (iMoeny > 25)
                                    {
                                        siBig++;
                                        iMoeny -= 20;
                                    }
                                    if (iMoeny > 10)
                                    {
                                        siMed++;
                                        iMoeny -= 10;
                                    }
                                    if (iMoeny <= 10)
                                    {
                                        siLittle += iMoeny;
                                        iMoeny = 0;
                                    }
                                }

                                for (int i = 0; i < siLittle; i++)
                                {
                                    // Each coin spawns 1 unit lower on y, on the chest's layer and
                                    // height, with an x force in [-2, 2) and a y force in [1, 2),
                                    // or [1, 3) for the other coins, and iDenyGravity at 20.
                                    Vector2 v2LittleForce = new Vector2((float)CAS.RandomInLogic.NextDouble() * 4 - 2,
                                                                        1 + (float)CAS.RandomInLogic.NextDouble() *1);
                                    game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallSilver, this.xTransform.v2Pos + new Vector2(0, 1f), this.xRenderComponent.fVirtualHeight, this.xCollisionComponent.ibitCurrentColliderLayer,
                                                               v2LittleForce).iDenyGravity = 20;
                                }

                                for (int i = 0; i < siMed; i++)
                                {
                                    Vector2 v2MedForce = new Vector2((float)CAS.RandomInLogic.NextDouble() * 4 - 2,
                                                                        1 + (float)CAS.RandomInLogic.NextDouble() * 2);
                                    game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_BigSilver, this.xTransform.v2Pos + new Vector2(0, 1f), this.xRenderComponent.fVirtualHeight, this.xCollisionComponent.ibitCurrentColliderLayer,
                                                               v2MedForce).iDenyGravity = 20;
                                }

                                for (int i = 0; i < siBig; i++)
                                {
                                    Vector2 v2BigForce = new Vector2((float)CAS.RandomInLogic.NextDouble() * 4 - 2,
                                                                        1 + (float)CAS.RandomInLogic.NextDouble() * 2);
                                    game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallGold, this.xTransform.v2Pos + new Vector2(0, 1f), this.xRenderComponent.fVirtualHeight, this.xCollisionComponent.ibitCurrentColliderLayer,
                                                               v2BigForce).iDenyGravity = 20;
                                }
                            }
                            
                        }
                        else if (this.iMoneys == 0)
                        {
                            // With no money set, the drop goes to the local player as iAmount
                            // items.
                            game._Item_PickUp(enMainDrop, game.xLocalPlayer, this.iAmount);
                        }
                        else
                        {
                            game._Money_AddToView(game.xLocalPlayer, this.iMoneys);
                        }
                    }

                    

                }
                // The flag fires with the opener's number added to the sub value when configured.
                // Then the flag ID joins the active set that CheckAgainstFlag reads.
                if (!this.bDoNotRunFlag)
                {
                    byte byPlus = 0;
                    if (this.bAddPlayerNumberOfOpenerToSubFlag)
                    {
                        // xViewToReward is set by InteractedWith in the same step that starts the
                        // counter.
                        byPlus = this.xViewToReward.xEntity.byPlayerNumberOnServer;
                    }

                    Program.GetTheGame()._Trigger_HandleTriggerEvent(enFlagID, (byte)(byFlagSub+byPlus));
                    game.xGameSessionData.henActiveFlags.Add(this.enFlagID);
                }
                // After the grant the chest drops its loot and sends its on-hit notice. Its
                // position is then stored in the session's opened-chest list.
                game._DynamicEnvironment_DropLoot(this);
                game._DynamicEnvironment_SendOnHit(this.iID);
                this.bHasBeenOpened = true;

                game.xGameSessionData.xRogueLikeSession.lv3OpenedChests.Add(v3FloorAndPosition);
            }
        }

        public void CheckAgainstFlag(FlagCodex.FlagID enFlag)
        {
            // A chest whose flag is already active shows animation 2 and is marked opened, so
            // InteractedWith ignores it.
            if (Program.GetTheGame().xGameSessionData.henActiveFlags.Contains(enFlag))
            {
                this.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                this.bHasBeenOpened = true;
            }
        }

        /// <summary>
        /// Attacks do nothing to the chest.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            //nothing  

        }

        public override void InteractedWith(PlayerView xThisView)
        {
            // With a gather radius set, a single player farther than fGatherFriends from the chest
            // is enough to refuse the interaction.
            if (fGatherFriends > 0)
            {
                bool bReturn = true;
                foreach (PlayerView pv in Program.game.dixPlayers.Values)
                {
                    if (Vector2.Distance(xTransform.v2Pos, pv.xEntity.xTransform.v2Pos) > fGatherFriends)
                    {
                        bReturn = false;
                    }
                }
                if (!bReturn)
                {
                    return;
                }
            }

            // Refused while the playfield's first render pass matches enCantOpenAt.
            if (this.enCantOpenAt != RenderMaster.PlayfieldRenderPass.Nothing && RenderMaster.enPlayfieldPassOne == this.enCantOpenAt)
            {
                return;
            }
            // Only the first accepted interaction gets through. It marks the chest opened at once,
            // so a second call before the payout does nothing.
            if (!this.bHasBeenOpened)
            {
                bHasBeenOpened = true;
                Game1 game = Program.GetTheGame();
                this.xViewToReward = xThisView;
                this.iOpenDelayLol++;
                xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                this.enCategory = DynamicEnvironmentCodex.ObjectCategories.General;

                if (game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                {
                    // A client whose own player opened the chest stops here, after starting the
                    // local open. Only a server relays the interaction.
                    if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client && game.xLocalPlayer == xThisView)
                    {
                        return;
                    }                    
                    else if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        foreach (PlayerView pv in game.dixPlayers.Values)
                        {
                            // The server sends the chest ID and the opener's connection to each
                            // player except itself and the opener, reliably ordered on channel 13.
                            if (pv != game.xLocalPlayer && pv != xThisView)
                            {
                                OutMessage omsg = game._Network_CreateMessage();
                                omsg.Write((byte)PacketType.DynamicEnvironmentObjectOnInteraction);
                                omsg.Write(this.iID);
                                omsg.Write(xThisView.iConnectionIdentifier);
                                game._Network_SendMessage(omsg, pv, 13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                            }
                        }                 
                    }
                }
                
            }
        }
    }
}
