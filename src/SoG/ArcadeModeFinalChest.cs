/*
 * Runs a reward chest whose opening plays out as a frame-counted sequence. InteractedWith checks
 * the replay, gathering and render-pass conditions, marks the chest opened, remembers the opener,
 * sets iOpenDelayLol to 1 and notifies peers. Update then advances that counter every frame and
 * acts at fixed counts: it adjusts the camera and sends instructions to the entry at 0 of
 * dbyxBagmen. At count 4 it also grants the reward, runs the flag, drops loot and records the
 * chest as opened. The ElmevoBlessingChest type opens itself when a player comes within 65 units,
 * and CheckAgainstFlag lets a chest whose flag is already active start in the opened state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Watchers;
namespace SoG
{
    public class ArcadeModeFinalChest : InteractableDynamic
    {
		/// <summary>
		/// Reward type. Null skips all item and money granting, but the flag, loot drop and opened
		/// record still run. INVISIBLE keeps the notice image unless bHideItem is set, but grants
		/// nothing.
		/// </summary>
		public ItemCodex.ItemTypes enMainDrop = ItemCodex.ItemTypes.Null;
		/// <summary>
		/// Only passed to _Item_PickUp, which is called only when iMoneys is zero.
		/// </summary>
		public ushort iAmount = 1;
		public FlagCodex.FlagID enFlagID;
		/// <summary>
		/// Base sub value for the trigger. With bAddPlayerNumberOfOpenerToSubFlag, the opener's
		/// player number on the server is added, e.g. 254 + 1 = 255.
		/// </summary>
		public byte byFlagSub = 254;
		public bool bAddPlayerNumberOfOpenerToSubFlag;
		public bool bDoNotRunFlag;
		/// <summary>
		/// Added to the rogue-like session's list of opened chests in the reward step.
		/// </summary>
		public Vector3 v3FloorAndPosition = Vector3.Zero;
		/// <summary>
		/// InteractedWith refuses to open while RenderMaster.enPlayfieldPassOne equals this value,
		/// unless the value is ALL.
		/// </summary>
		public RenderMaster.PlayfieldRenderPass enCantOpenAt;
		/// <summary>
		/// Above zero, the Buy_item cue plays at the reward step. When non-zero, the ordinary grant
		/// paths give this much money in place of the item; the special blessing types ignore it.
		/// </summary>
		public int iMoneys;
		/// <summary>
		/// On the host-side path, gives the reward to every player instead of only xViewToReward.
		/// </summary>
		public bool bGrantAll;
		public bool bHideItem;
		/// <summary>
		/// Selects the local path, where the local player receives the reward and the special
		/// blessing types are handled. Otherwise only non-client roles grant anything.
		/// </summary>
		public bool bGrantLocally;
		public bool bHasBeenOpened;
		/// <summary>
		/// On the host-side path, gives the reward to the host's own local player instead of the
		/// opener.
		/// </summary>
		public bool bGiveToServer;
		/// <summary>
		/// Stays 0 until InteractedWith sets it to 1; Update then increments it every frame. Steps
		/// fire at 4, 32, 48, 64 and 80, and nothing fires after 80 even though counting continues.
		/// </summary>
		public int iOpenDelayLol;
		/// <summary>
		/// Player who triggered the opening. It is read at count 4 for rewards and the sub-flag
		/// offset, and is assigned in InteractedWith just before the counter starts.
		/// </summary>
		public PlayerView xViewToReward;
		/// <summary>
		/// When above zero, every player must be within this many units before the chest can be
		/// opened.
		/// </summary>
		public float fGatherFriends;
        public override void Update()
        {
            // Blessing chests open by proximity: each player within 65 units triggers
            // InteractedWith each frame. Once bHasBeenOpened is set, those repeated calls do
            // nothing.
            bool flag = this.enType == DynamicEnvironmentCodex.ObjectTypes.ElmevoBlessingChest;
            if (flag)
            {
                float fOpenRadius = 65f;
                foreach (PlayerView current in Program.game.dixPlayers.Values)
                {
                    bool flag2 = Vector2.Distance(this.xTransform.v2Pos, current.xEntity.xTransform.v2Pos) < fOpenRadius;
                    if (flag2)
                    {
                        this.InteractedWith(current);
                    }
                }
            }
            // The counter advances only after InteractedWith has moved it off zero.
            bool flag3 = this.iOpenDelayLol > 0;
            if (flag3)
            {
                this.iOpenDelayLol++;
            }
            // Count 4 sets a camera adjustment of (0, -85) and sends instruction 1 to
            // dbyxBagmen[0]. The reward block below also runs at this same count.
            bool flag4 = this.iOpenDelayLol == 4;
            if (flag4)
            {
                CAS.Camera.SetAdjustment(new Vector2(0f, -85f), false, 0.5f);
                Program.GetTheGame().xEntityMaster.dbyxBagmen[0].OnInstruction(1, new float[0]);
            }
            // Counts 32, 48 and 64 send instruction 2 with parameters 0, 1 and 2 in turn, and
            // iStepLength is only used for the final step at 80. dbyxBagmen must have an entry at
            // 0 at each of these counts.
            int iStepLength = 20;
            bool flag5 = this.iOpenDelayLol == 32;
            if (flag5)
            {
                Game1 theGame = Program.GetTheGame();
                theGame.xEntityMaster.dbyxBagmen[0].OnInstruction(2, new float[]
                {
                    0f
                });
            }
            bool flag6 = this.iOpenDelayLol == 48;
            if (flag6)
            {
                Program.GetTheGame().xEntityMaster.dbyxBagmen[0].OnInstruction(2, new float[]
                {
                    1f
                });
            }
            bool flag7 = this.iOpenDelayLol == 64;
            if (flag7)
            {
                Program.GetTheGame().xEntityMaster.dbyxBagmen[0].OnInstruction(2, new float[]
                {
                    2f
                });
            }
            // iStepLength * 4 is 80, the last step of the sequence.
            bool flag8 = this.iOpenDelayLol == iStepLength * 4;
            if (flag8)
            {
                Program.GetTheGame().xEntityMaster.dbyxBagmen[0].OnInstruction(0, new float[0]);
            }

            // Reward step. It runs once, on the frame the counter reaches 4.
            bool flag9 = this.iOpenDelayLol == 4;
            if (flag9)
            {
                Game1 game1 = Program.GetTheGame();
                bool flag10 = this.enMainDrop != ItemCodex.ItemTypes.Null;
                if (flag10)
                {
                    // The notice image lasts 300 frames longer than its defaults and fades in
                    // between frames 10 and 20.
                    bool flag11 = !this.bHideItem;
                    if (flag11)
                    {
                        IEffect effectIfany = game1._EffectMaster_AddEffect(new NoticeImage(this.xTransform.v2Pos + new Vector2(0f, 0.5f), this.enMainDrop, NoticeImage.ItemNoticeType.TreasureChest));
                        effectIfany.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
                        effectIfany.xRenderComponent.v2OffsetRenderPos += this.xRenderComponent.v2OffsetRenderPos;
                        ((NoticeImage)effectIfany).iFinishFrame += 300;
                        ((NoticeImage)effectIfany).iFadeFrame += 300;
                        ((NoticeImage)effectIfany).iFadeInFrame = 10;
                        ((NoticeImage)effectIfany).iFadeInFinishFrame = 20;
                        // Blessing chests lift the notice 49 units and shift it 1 to the right.
                        // The arcade finish chest instead delays its stop by 50 and ends 220
                        // earlier, a net 80 beyond the defaults; it also moves at -0.5 and sits 5
                        // higher.
                        bool flag12 = this.enType == DynamicEnvironmentCodex.ObjectTypes.ElmevoBlessingChest;
                        if (flag12)
                        {
                            effectIfany.xRenderComponent.v2OffsetRenderPos.Y -= 49f;
                            effectIfany.xRenderComponent.v2OffsetRenderPos.X += 1f;
                        }
                        else
                        {
                            bool flag13 = this.enType == DynamicEnvironmentCodex.ObjectTypes.MultiplayerChest_ArcadeModeFinishElmevoChest;
                            if (flag13)
                            {
                                ((NoticeImage)effectIfany).iStopFrame += 50;
                                ((NoticeImage)effectIfany).iFinishFrame -= 220;
                                ((NoticeImage)effectIfany).iFadeFrame -= 220;
                                ((NoticeImage)effectIfany).fMoveSpeed = -0.5f;
                                effectIfany.xRenderComponent.fVirtualHeight += 5f;
                            }
                        }
                    }
                    bool flag14 = this.iMoneys > 0;
                    if (flag14)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Buy_item");
                    }
                    // INVISIBLE grants nothing here but still reaches the flag and loot steps
                    // below.
                    bool flag15 = this.enMainDrop != ItemCodex.ItemTypes.INVISIBLE;
                    if (flag15)
                    {
                        // On the local path, the local player receives the reward whoever opened
                        // the chest.
                        bool flag16 = this.bGrantLocally;
                        if (flag16)
                        {
                            // A gold skill point also enables quick levelling if any skill in
                            // _denbySkills is at level 5 or more; the loop stops at the first such
                            // skill.
                            bool flag17 = this.enMainDrop == ItemCodex.ItemTypes._ArcadiaBlessings_GoldSkillPoint;
                            if (flag17)
                            {
                                game1.xLocalPlayer.xViewStats.iSkillPointsGold++;
                                foreach (KeyValuePair<SpellCodex.SpellTypes, byte> current2 in game1.xLocalPlayer.xViewStats._denbySkills)
                                {
                                    bool flag18 = current2.Value >= 5;
                                    if (flag18)
                                    {
                                        game1.xLocalPlayer.xGUIStuff.iQuickLevelGo = 1;
                                        game1.xLocalPlayer.xGUIStuff.bCanQuickLevel = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                bool flag19 = this.enMainDrop == ItemCodex.ItemTypes._ArcadiaBlessings_Heal;
                                if (flag19)
                                {
                                    // Heals 40% of max HP, plus 30% with the Treat_BetterHealing
                                    // treat and another 30% when fewer than two catalysts are
                                    // equipped. Example: with neither bonus, 200 max HP heals
                                    // (int)(200 * 0.4) = 80.
                                    float fHealFraction = 0.4f;
                                    bool flag20 = CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Treat_BetterHealing);
                                    if (flag20)
                                    {
                                        fHealFraction += 0.3f;
                                    }
                                    bool flag21 = CAS.WorldRogueLikeData.byCatalystsEquipped < 2;
                                    if (flag21)
                                    {
                                        fHealFraction += 0.3f;
                                    }
                                    int iHealAmount = (int)(CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP * fHealFraction);
                                    // Non-client roles heal directly. A client instead sends
                                    // message 51 with the amount on channel 17, reliable and
                                    // ordered.
                                    bool flag22 = CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client;
                                    if (flag22)
                                    {
                                        Program.game._Player_Heal(CAS.LocalPlayer, (ushort)iHealAmount);
                                    }
                                    else
                                    {
                                        OutMessage outMessage = Program.game._Network_CreateMessage();
                                        outMessage.Write((byte)51);
                                        outMessage.Write((ushort)iHealAmount);
                                        Program.game._Network_SendMessage(outMessage, 17, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                                    }
                                }
                                else
                                {
                                    bool flag23 = this.enMainDrop == ItemCodex.ItemTypes._ArcadiaBlessings_Level;
                                    if (flag23)
                                    {
                                        // Only non-client roles grant the 10000 EXP to all
                                        // players; on a client this branch does nothing.
                                        bool flag24 = CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client;
                                        if (flag24)
                                        {
                                            Program.game._Player_GrantEXPToAll(10000, EnemyDescription.Category.Boss);
                                        }
                                    }
                                    else
                                    {
                                        bool flag25 = this.enMainDrop == ItemCodex.ItemTypes._ArcadiaBlessings_ThreeTalents;
                                        if (flag25)
                                        {
                                            // Both talent rewards also enable quick levelling.
                                            game1.xLocalPlayer.xViewStats.iTalentPoints += 3;
                                            game1.xLocalPlayer.xGUIStuff.iQuickLevelGo = 1;
                                            game1.xLocalPlayer.xGUIStuff.bCanQuickLevel = true;
                                        }
                                        else
                                        {
                                            bool flag26 = this.enMainDrop == ItemCodex.ItemTypes._Special_TalentOrbPickup;
                                            if (flag26)
                                            {
                                                game1.xLocalPlayer.xViewStats.iTalentPoints++;
                                                game1.xLocalPlayer.xGUIStuff.iQuickLevelGo = 1;
                                                game1.xLocalPlayer.xGUIStuff.bCanQuickLevel = true;
                                            }
                                            else
                                            {
                                                bool flag27 = this.enMainDrop == ItemCodex.ItemTypes._ArcadiaBlessings_TonsOfGold;
                                                if (flag27)
                                                {
                                                    Program.game.xSoundSystem.PlayInterfaceCue("Buy_item");
                                                    // Gold value is 500 on floor 1 and grows by 400 per
                                                    // floor, e.g. 1300 on floor 3. The check skips
                                                    // spawning when the formula gives zero or less.
                                                    int iGoldLeft = 500 + (CAS.RogueLikeSession.iCurrentFloor - 1) * 400;
                                                    bool flag28 = iGoldLeft > 0;
                                                    if (flag28)
                                                    {
                                                        int iSmallSilvers = 0;
                                                        int iBigSilvers = 0;
                                                        int iSmallGolds = 0;
                                                        // Each pass takes 20 as a small gold coin while more
                                                        // than 25 remain, then 10 as a big silver while more
                                                        // than 10 remain. A remainder of 10 or less becomes
                                                        // that many small silver coins. For 500 this gives
                                                        // 16 small golds, 17 big silvers and 10 small
                                                        // silvers: 320 + 170 + 10.
                                                        while (iGoldLeft > 0)
                                                        {
                                                            bool flag29 = iGoldLeft > 25;
                                                            if (flag29)
                                                            {
                                                                iSmallGolds++;
                                                                iGoldLeft -= 20;
                                                            }
                                                            bool flag30 = iGoldLeft > 10;
                                                            if (flag30)
                                                            {
                                                                iBigSilvers++;
                                                                iGoldLeft -= 10;
                                                            }
                                                            bool flag31 = iGoldLeft <= 10;
                                                            if (flag31)
                                                            {
                                                                iSmallSilvers += iGoldLeft;
                                                                iGoldLeft = 0;
                                                            }
                                                        }
                                                        // Each coin spawns at the chest with a random
                                                        // velocity in [-2, 2) on both axes and an
                                                        // iDenyGravity of 20.
                                                        for (int i = 0; i < iSmallSilvers; i++)
                                                        {
                                                            Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallSilver, this.xTransform.v2Pos, this.xRenderComponent.fVirtualHeight, this.xCollisionComponent.ibitCurrentColliderLayer, new Vector2((float)CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)CAS.RandomInLogic.NextDouble() * 4f - 2f)).iDenyGravity = 20;
                                                        }
                                                        for (int j = 0; j < iBigSilvers; j++)
                                                        {
                                                            Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_BigSilver, this.xTransform.v2Pos, this.xRenderComponent.fVirtualHeight, this.xCollisionComponent.ibitCurrentColliderLayer, new Vector2((float)CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)CAS.RandomInLogic.NextDouble() * 4f - 2f)).iDenyGravity = 20;
                                                        }
                                                        for (int k = 0; k < iSmallGolds; k++)
                                                        {
                                                            Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallGold, this.xTransform.v2Pos, this.xRenderComponent.fVirtualHeight, this.xCollisionComponent.ibitCurrentColliderLayer, new Vector2((float)CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)CAS.RandomInLogic.NextDouble() * 4f - 2f)).iDenyGravity = 20;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // For any other item, the local player picks up
                                                    // iAmount of it when iMoneys is zero, and otherwise
                                                    // receives iMoneys money instead.
                                                    bool flag32 = this.iMoneys == 0;
                                                    if (flag32)
                                                    {
                                                        game1._Item_PickUp(this.enMainDrop, game1.xLocalPlayer, iAmount);
                                                    }
                                                    else
                                                    {
                                                        game1._Money_AddToView(game1.xLocalPlayer, this.iMoneys);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Host-side path, where clients grant nothing. The host gives the
                            // reward to itself when bGiveToServer is set, to the opener unless
                            // bGrantAll is set, and otherwise to every player.
                            bool flag33 = game1.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client;
                            if (flag33)
                            {
                                bool flag34 = this.bGiveToServer;
                                if (flag34)
                                {
                                    bool flag35 = this.iMoneys == 0;
                                    if (flag35)
                                    {
                                        game1._Item_PickUp(this.enMainDrop, CAS.LocalPlayer, iAmount);
                                    }
                                    else
                                    {
                                        game1._Money_AddToView(CAS.LocalPlayer, this.iMoneys);
                                    }
                                }
                                else
                                {
                                    bool flag36 = !this.bGrantAll;
                                    if (flag36)
                                    {
                                        bool flag37 = this.iMoneys == 0;
                                        if (flag37)
                                        {
                                            game1._Item_PickUp(this.enMainDrop, this.xViewToReward, iAmount);
                                        }
                                        else
                                        {
                                            game1._Money_AddToView(this.xViewToReward, this.iMoneys);
                                        }
                                    }
                                    else
                                    {
                                        foreach (PlayerView current3 in game1.dixPlayers.Values)
                                        {
                                            bool flag38 = this.iMoneys == 0;
                                            if (flag38)
                                            {
                                                game1._Item_PickUp(this.enMainDrop, current3, iAmount);
                                            }
                                            else
                                            {
                                                game1._Money_AddToView(current3, this.iMoneys);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Fires the trigger and adds enFlagID to the session's active flags.
                // CheckAgainstFlag reads those flags to restore the opened state.
                bool flag39 = !this.bDoNotRunFlag;
                if (flag39)
                {
                    byte b = 0;
                    bool flag40 = this.bAddPlayerNumberOfOpenerToSubFlag;
                    if (flag40)
                    {
                        // Uses xViewToReward, which InteractedWith sets.
                        b = this.xViewToReward.xEntity.byPlayerNumberOnServer;
                    }
                    Program.GetTheGame()._Trigger_HandleTriggerEvent(this.enFlagID, (byte)(byFlagSub + b));
                    game1.xGameSessionData.henActiveFlags.Add(this.enFlagID);
                }
                // The loot drop, the hit message with this chest's ID and the opened-chest record
                // run even when enMainDrop is Null.
                game1._DynamicEnvironment_DropLoot(this);
                game1._DynamicEnvironment_SendOnHit(this.iID);
                this.bHasBeenOpened = true;
                Program.game.xGameSessionData.xRogueLikeSession.lv3OpenedChests.Add(this.v3FloorAndPosition);
            }
        }
		/// <summary>
		/// If enFlag is already active, switches to animation 2 and marks the chest opened so
		/// InteractedWith does nothing. Otherwise the chest is left as it is.
		/// </summary>
		public void CheckAgainstFlag(FlagCodex.FlagID enFlag)
		{
			bool flag = Program.GetTheGame().xGameSessionData.henActiveFlags.Contains(enFlag);
			if (flag)
			{
				base.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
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
            // Nothing happens while a replay is playing.
            bool flag = CAS.PlayingReplay != null;
            if (!flag)
            {
                // Returns without changing any state until every player is within fGatherFriends
                // units, so a later call can still succeed.
                bool flag2 = this.fGatherFriends > 0f;
                if (flag2)
                {
                    bool bAllGathered = true;
                    foreach (PlayerView current in Program.game.dixPlayers.Values)
                    {
                        bool flag4 = Vector2.Distance(this.xTransform.v2Pos, current.xEntity.xTransform.v2Pos) > this.fGatherFriends;
                        if (flag4)
                        {
                            bAllGathered = false;
                        }
                    }
                    bool flag5 = !bAllGathered;
                    if (flag5)
                    {
                        return;
                    }
                }
                // Opening is blocked only when enCantOpenAt names a specific pass and that pass is
                // the current first playfield pass.
                bool flag6 = this.enCantOpenAt != RenderMaster.PlayfieldRenderPass.ALL && RenderMaster.enPlayfieldPassOne == this.enCantOpenAt;
                if (!flag6)
                {
                    bool flag7 = !this.bHasBeenOpened;
                    if (flag7)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("BlessingShrine");
                        // Setting this first turns the repeated proximity calls from Update into
                        // no-ops.
                        this.bHasBeenOpened = true;
                        Game1 theGame = Program.GetTheGame();
                        this.xViewToReward = xThisView;
                        // Moves the counter from 0 to 1 so Update starts the timed sequence. The
                        // reward arrives a few frames later, at count 4.
                        this.iOpenDelayLol++;
                        base.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        this.enCategory = DynamicEnvironmentCodex.ObjectCategories.General;
                        // A client that is the opener sends message 42 with the chest ID on
                        // channel 13. A server relays message 43 with the chest ID and the
                        // opener's connection identifier to every player except itself and the
                        // opener. Other cases send nothing.
                        bool flag8 = theGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client && theGame.xLocalPlayer == xThisView;
                        if (flag8)
                        {
                            byte value = 42;
                            OutMessage outMessage = theGame._Network_CreateMessage();
                            outMessage.Write(value);
                            outMessage.Write(this.iID);
                            theGame._Network_SendMessage(outMessage, 13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                        }
                        else
                        {
                            bool flag9 = theGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server;
                            if (flag9)
                            {
                                foreach (PlayerView current2 in theGame.dixPlayers.Values)
                                {
                                    bool flag10 = current2 != theGame.xLocalPlayer && current2 != xThisView;
                                    if (flag10)
                                    {
                                        OutMessage outMessage2 = theGame._Network_CreateMessage();
                                        outMessage2.Write((byte)43);
                                        outMessage2.Write(this.iID);
                                        outMessage2.Write(xThisView.iConnectionIdentifier);
                                        theGame._Network_SendMessage(outMessage2, current2, 13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
