/*
 * Runs one player's pet-catching sequence: baiting an enemy, a rhythm minigame of arrow prompts,
 * then a win or loss outcome, kept in step between server and client. TryCatch starts the wait.
 * EnterMiniGame locks both entities, loads the lure sprites and starts the nested Game. From then
 * on, the local player's Update drives the phases and ProcessInput feeds button presses to Game.
 * EndCatch undoes the locks, render registration and input capture. Both roles send small messages
 * built by CreateMessage, each tagged with a subtype byte, and OnAdvancedNetworkMessage reads
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace SoG
{
    /// <summary>
    /// Each instance belongs to one PlayerView. It implements ICanHazInput so EnterMiniGame can
    /// install it as the game's stolen-input target while the minigame runs.
    /// </summary>
    public class CatchMode : ICanHazInput
    {
        public PlayerView xView;
        /// <summary>
        /// The enemy being caught. It is set by TryCatch and cleared by EndCatch, so it is null
        /// whenever enPhase is None.
        /// </summary>
        public Behaviours.EnemyBehaviour xBehaviour;

        /// <summary>
        /// One Game instance is reused for every round; StartNewGame resets its lists and counters.
        /// </summary>
        public Game xGame = new Game();
        public Phase enPhase = Phase.None;
        /// <summary>
        /// The GUI overlay. EnterMiniGame registers it and EndCatch unregisters it.
        /// </summary>
        public PetCatchRenderCompontent xRC;

        /// <summary>
        /// A tick counter shared by the Victory, VictoryPrompt, VictoryPromptClose and Losing
        /// phases, reset to 0 whenever one of those phases begins.
        /// </summary>
        public int iTimeSinceWinOrLose = 0;
        /// <summary>
        /// Either 0 or 1. The prompt toggles it, and CatchChoise passes `iCatchChoise == 0` as the
        /// flag to _Enemy_TurnEnemyIntoPet.
        /// </summary>
        public int iCatchChoise = 0;

        /// <summary>
        /// When true, Update keeps the catch alive even though the player's animation has left the
        /// feeding range. EnterMiniGame clears it.
        /// </summary>
        public bool bCatchAnimationOverride = false;

        /// <summary>
        /// Phases run in this order: WaitingForBaitedEnemy, Minigame, then Victory (with
        /// VictoryPrompt and VictoryPromptClose in RogueLike mode) or Losing, and back to None
        /// after EndCatch.
        /// </summary>
        public enum Phase
        {
            None,
            SearchingForEnemy,
            WaitingForBaitedEnemy,
            Minigame,
            Victory,
            VictoryPrompt,
            VictoryPromptClose,
            Losing
        }

        public CatchMode(PlayerView xView)
        {
            xRC = new PetCatchRenderCompontent(this);
            this.xView = xView;
        }

        /// <summary>
        /// Binds the enemy to this catch and puts the pair in the waiting phase. It also resets the
        /// overlay's colour, alpha and scale and the prompt choice, so nothing from an earlier
        /// round carries over.
        /// </summary>
        public void TryCatch(Behaviours.EnemyBehaviour xBehaviour)
        {
            this.xBehaviour = xBehaviour;
            xBehaviour.xCatchMode = this;
            enPhase = Phase.WaitingForBaitedEnemy;
            xBehaviour.xCatchMode = this;
            iTimeSinceWinOrLose = 0;
            xBehaviour.ToBeCaught();
            xRC.cColor = Color.White;
            xRC.fAlpha = 1f;
            xRC.fScale = 1f;
            iCatchChoise = 0;

            // The server tells the client to mirror the wait with subtype 1 and the enemy's ID;
            // the client looks that ID up in dixEnemyList and calls TryCatch itself.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage om = CreateMessage();
                om.Write((byte)1);
                om.Write(xBehaviour.xOwner.iID);
                SendMessage(om);
            }
        }
        /// <summary>
        /// Advances the catch by one tick, and only on the machine that owns this player. On a
        /// server, the copy for a remote player therefore never reaches Win or Lose through here.
        /// </summary>
        public void Update()
        {
            if (enPhase == Phase.None)
                return;

            var game = Program.GetTheGame();
            if (game.xLocalPlayer != xView)
                return;

            // The catch survives only while the player plays an animation in 2100–2299 or
            // animation 83, or while the override is set. This check also runs during the waiting
            // phase, so leaving the feeding pose cancels a pending catch.
            if (!Utility.IsWithinRange(xView.xEntity.xRenderComponent.iActiveAnimation, 2100, 2299) &&
                xView.xEntity.xRenderComponent.iActiveAnimation != 83 && !bCatchAnimationOverride)
            {
                EndCatch();
                return;
            }


            if (enPhase == Phase.WaitingForBaitedEnemy)
                return;


            if (enPhase == Phase.Minigame)
            {
                #region Replay code:

                // Ticking the Game first makes iCounter current for the replay and win/lose checks
                // below.
                xGame.Update();

                // During playback the Game spawns no arrows, so the recorded counter alone decides
                // the outcome: for example, if the recording says a loss at tick 512, Lose fires
                // when iCounter reaches 512.
                if (CAS.PlayingReplay != null && xGame.iCounter == CAS.PlayingReplay.iNextPetCatchTime)
                {
                    if (CAS.PlayingReplay.bNextPetCatchSuccess)
                        Win();
                    else
                    {
                        Lose();

                        Program.game._Chat_DoEmote(ChatWindow.Emotes.Upset, CAS.LocalPlayer, false);
                    }

                    return;
                }

                #endregion

                // A loss takes priority: with iMaxFails 4, a fourth fail ends the round even on
                // the tick that would have reached iTimeToSurvive.
                if (xGame.iFails >= xGame.iMaxFails)
                    Lose();
                else if (xGame.iCounter >= xGame.iTimeToSurvive)
                    Win();
            }
            else if (enPhase == Phase.Victory)
            {
                iTimeSinceWinOrLose++;

                // After 40 ticks of victory, RogueLike mode opens the keep-or-release prompt;
                // other modes apply choice 1 directly and end the catch.
                if (iTimeSinceWinOrLose == 40)
                {
                    iTimeSinceWinOrLose = 0;

                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    {
                        enPhase = Phase.VictoryPrompt;
                    }
                    else
                    {
                        iCatchChoise = 1;//Rerelease them to enemies
                        CatchChoise();
                        EndCatch();
                    }
                }
            }

            else if (enPhase == Phase.VictoryPrompt)
            {
                // Only counts here; ProcessInput leaves this phase when the player confirms.
                iTimeSinceWinOrLose++;
            }
            else if (enPhase == Phase.VictoryPromptClose)
            {
                iTimeSinceWinOrLose++;
                // Gives the closing prompt 10 ticks before the catch ends.
                if (iTimeSinceWinOrLose >= 10)
                    EndCatch();
            }
            else if (enPhase == Phase.Losing)
            {
                iTimeSinceWinOrLose++;
                // After 30 ticks of losing, the catch ends. The player's animation is then reset
                // to the plain direction animation, after the one EndCatch itself may pick.
                if (iTimeSinceWinOrLose >= 30)
                {
                    EndCatch();
                    xView.xEntity.xRenderComponent.SwitchAnimation(xView.xEntity.byAnimationDirection,
                                      Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
        }

        /// <summary>
        /// Called as the stolen input target. The else-if chain accepts at most one prompt input
        /// per tick, and direction keys take precedence over Sword and Shield.
        /// </summary>
        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            if (enPhase == Phase.Minigame)
            {
                if (xMenuInput.Up.bPressed)
                    xGame.Input(Game.Arrow.ArrowType.Up);
                else if (xMenuInput.Right.bPressed)
                    xGame.Input(Game.Arrow.ArrowType.Right);
                else if (xMenuInput.Down.bPressed)
                    xGame.Input(Game.Arrow.ArrowType.Down);
                else if (xMenuInput.Left.bPressed)
                    xGame.Input(Game.Arrow.ArrowType.Left);
                else
                {
                    // On a gamepad, the game's Attack and Shield bindings are looked up on the
                    // menu input's gamepad slot, so both prompts follow the player's configured
                    // buttons.
                    if (xMenuInput.enControlMode != LocalInputHelper.ControlMode.Keyboard)
                    {
                        var gameAtk = xGameInput.Attack.Button;
                        var gameShield = xGameInput.Shield.Button;

                        var gamepadAtk = xMenuInput.GetButtonOnThisGamepadSlot(gameAtk);
                        var gamepadShield = xMenuInput.GetButtonOnThisGamepadSlot(gameShield);

                        if (gamepadAtk.bPressed)
                            xGame.Input(Game.Arrow.ArrowType.Sword);
                        else if (gamepadShield.bPressed)
                            xGame.Input(Game.Arrow.ArrowType.Shield);
                    }
                    else
                    {
                        if (xMenuInput.Attack.bPressed)
                            xGame.Input(Game.Arrow.ArrowType.Sword);
                        else if (xMenuInput.Shield.bPressed)
                            xGame.Input(Game.Arrow.ArrowType.Shield);
                    }


                }
            }

            else if (enPhase == Phase.VictoryPrompt)
            {
                if (xMenuInput.Right.bPressed || xMenuInput.Left.bPressed)
                {
                    // With two options, any left or right press flips between 0 and 1.
                    iCatchChoise = (iCatchChoise + 1) % 2;
                    Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Menu_Move");

                }
                else if(xMenuInput.Action.bPressed)
                {
                    Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    // The choice is applied before the phase changes, so it acts on the enemy
                    // still held in xBehaviour.
                    CatchChoise();

                    iTimeSinceWinOrLose = 0;
                    enPhase = Phase.VictoryPromptClose;
                }
            }
        }

        /// <summary>
        /// A client only sends the choice (subtype 3) to the server. The server or a single player
        /// turns the enemy into a pet directly.
        /// </summary>
        public void CatchChoise()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                OutMessage om = CreateMessage();
                om.Write((byte)3);
                om.Write((byte)iCatchChoise);
                SendMessage(om);
            }
            else
                Program.GetTheGame()._Enemy_TurnEnemyIntoPet(xView, xBehaviour.xOwner, iCatchChoise == 0);
        }

        /// <summary>
        /// Records the tick of the win while a replay is being recorded, so playback can reproduce
        /// it in Update.
        /// </summary>
        public void Win()
        {
            enPhase = Phase.Victory;
            if (CAS.RecordingReplay != null)
                CAS.RecordingReplay.RecordPetMiniGameTime(xGame.iCounter, true);


        }
        /// <summary>
        /// Resets the shared timer for the 30-tick losing delay. A client also sends subtype 5 so
        /// the server runs EventOnLoss.
        /// </summary>
        public void Lose()
        {
            enPhase = Phase.Losing;
            if (CAS.RecordingReplay != null)
                CAS.RecordingReplay.RecordPetMiniGameTime(xGame.iCounter, false);

            iTimeSinceWinOrLose = 0;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                OutMessage om = CreateMessage();
                om.Write((byte)5);
                SendMessage(om);
            }
        }
        /// <summary>
        /// Loss side effect: a RedSlime triggers a delayed lightning bolt on the player, dealt by
        /// the server or a single player only. The damage is a fifth of max HP by integer division,
        /// so 103 max HP gives 20.
        /// </summary>
        public void EventOnLoss()
        {
            if (xBehaviour.xOwner.enType == EnemyCodex.EnemyTypes.RedSlime)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;
                

                Program.game._EntityMaster_AddWatcher(new Watchers.DelayedDamagingLightningBoltOnPlayer(
                    xView, xView.xEntity.xBaseStats.iMaxHP / 5, false, 15, true),true);


            }
        }

        /// <summary>
        /// Starts the minigame once the baited enemy arrives. On a server, for a remote player's
        /// view, it only locks the enemy, sets up the player's animation and tells the client to
        /// start. The local side also starts the Game, shows the overlay, locks the player and
        /// captures input.
        /// </summary>
        public void EnterMiniGame()
        {
            bCatchAnimationOverride = false;

            xBehaviour.xOwner.EnterLockedState();

            // The item name selects the lure sprite folder; enemy types not listed here use the
            // GoldenCarrot sprites.
            string szItemName = "GoldenCarrot";

            if(xBehaviour.xOwner.enType == EnemyCodex.EnemyTypes.GreenSlime)
                szItemName = "GreenApple";
            else if (xBehaviour.xOwner.enType == EnemyCodex.EnemyTypes.Pumpkin)
                szItemName = "Polka";
            else if (xBehaviour.xOwner.enType == EnemyCodex.EnemyTypes.GiftBoxMelee)
                szItemName = "Gift Band";
            else if (xBehaviour.xOwner.enType == EnemyCodex.EnemyTypes.Bee)
                szItemName = "BeeFlower";
            else if (xBehaviour.xOwner.enType == EnemyCodex.EnemyTypes.RabbyWhite)
                szItemName = "WhiteCarrot";
            else if (xBehaviour.xOwner.enType == EnemyCodex.EnemyTypes.RedSlime)
                szItemName = "JuicyApple";
            else if (xBehaviour.xOwner.enType >= EnemyCodex.EnemyTypes.AutumnSlime &&
                xBehaviour.xOwner.enType <= EnemyCodex.EnemyTypes.AutumnSlime2)
                szItemName = "Water";

            


            // Animations 2100 and 2101 get the item's Start sprite and 2102 and 2103 its Lure
            // sprite, drawn on top of the feeding animation. These are all animation-dictionary
            // entries, so they exist only if the player's render component has those keys.
            xView.xEntity.xRenderComponent.dixAnimations[2100].xTextureSet.ltxRenderOnTop[0] =
            Program.game.Content.Load<Texture2D>("Sprites/Heroes/PetFeed/Item/"+szItemName+"/Start");
            xView.xEntity.xRenderComponent.dixAnimations[2101].xTextureSet.ltxRenderOnTop[0] =
            Program.game.Content.Load<Texture2D>("Sprites/Heroes/PetFeed/Item/" + szItemName + "/Start");

            xView.xEntity.xRenderComponent.dixAnimations[2102].xTextureSet.ltxRenderOnTop[0]
            = Program.game.Content.Load<Texture2D>("Sprites/Heroes/PetFeed/Item/" + szItemName + "/Lure");
            xView.xEntity.xRenderComponent.dixAnimations[2103].xTextureSet.ltxRenderOnTop[0] =
            Program.game.Content.Load<Texture2D>("Sprites/Heroes/PetFeed/Item/" + szItemName + "/Lure");



            // Uses 2100 when the enemy stands to the right of the player and 2101 otherwise.
            if (xBehaviour.xOwner.xTransform.v2Pos.X > xView.xEntity.xTransform.v2Pos.X)
                xView.xEntity.xRenderComponent.SwitchAnimation(2100,
                        Animation.CancelOptions.IgnoreIfPlaying);
            else
                xView.xEntity.xRenderComponent.SwitchAnimation(2101,
                        Animation.CancelOptions.IgnoreIfPlaying);

            

            enPhase = Phase.Minigame;

            // A view that is not the local player belongs to a remote client. The server sends
            // subtype 2 so that client runs EnterMiniGame for itself, and skips the local-only
            // setup below.
            if (Program.GetTheGame().xLocalPlayer != xView)
            {
                OutMessage om = CreateMessage();
                om.Write((byte)2);
                om.Write(xBehaviour.xOwner.iID);
                SendMessage(om);
                return;
            }

            

            xGame.StartNewGame(xBehaviour.xOwner.enType);

            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xRC);

            // Clients cannot lock their own entity and ask the server to do it instead.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                xView.xEntity.EnterLockedState();
            else
                Program.GetTheGame()._Player_ClientRequestLockedState(true);

            if (Program.GetTheGame().xLocalPlayer == xView)
                Program.GetTheGame().xStolenInput = this;
        }

        /// <summary>
        /// Tears down a catch in any phase; calling it again once the phase is None does nothing.
        /// </summary>
        public void EndCatch()
        {
            if (enPhase == Phase.None)
                return;

            // EventOnLoss reads xBehaviour.xOwner, so it must run before xBehaviour is cleared
            // below.
            if (enPhase == Phase.Losing)
                EventOnLoss();

            // Setting None first means any further EndCatch call returns at the guard above.
            enPhase = Phase.None;

            xBehaviour.EndCatch();
            xBehaviour.xOwner.ExitLockedState();
            xBehaviour.xCatchMode = null;
            xBehaviour = null;

            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xRC);

            if (Program.GetTheGame().xStolenInput == this)
                Program.GetTheGame().xStolenInput = null;

            // Mirrors EnterMiniGame: only the server or a single player unlocks the player entity
            // here.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                xView.xEntity.ExitLockedState();

            // If the player is still in a feeding animation, it ends with 2104 when facing right
            // (direction 1) or 2105 when facing left (direction 3); otherwise the plain direction
            // animation plays.
            if (Utility.IsWithinRange(xView.xEntity.xRenderComponent.iActiveAnimation, 2100, 2299))
            {
                if (xView.xEntity.byAnimationDirection == 1)//Right
                    xView.xEntity.xRenderComponent.SwitchAnimation(2104,
                        Animation.CancelOptions.IgnoreIfPlaying);
                else if (xView.xEntity.byAnimationDirection == 3)//Left
                    xView.xEntity.xRenderComponent.SwitchAnimation(2105,
                        Animation.CancelOptions.IgnoreIfPlaying);
                else
                    xView.xEntity.xRenderComponent.SwitchAnimation(xView.xEntity.byAnimationDirection,
                        Animation.CancelOptions.IgnoreIfPlaying);
            }

            // The server or the client owning the player sends subtype 4 so the other side ends
            // its copy. Receivers of this message do not echo it back for the local player.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server ||
               (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client &&
                xView == Program.GetTheGame().xLocalPlayer))
            {
                OutMessage om = CreateMessage();
                om.Write((byte)4);
                SendMessage(om);
            }
        }


        /// <summary>
        /// Feeding entry point. Without being a client, it calls nearby enemies at once; a client
        /// asks the server with subtype 0 and the item type.
        /// </summary>
        public void BeginLure(ItemCodex.ItemTypes enItemType)
        { 
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                Program.GetTheGame()._Enemies_CallFromFeedingPlayer(xView, enItemType);
            else
            {
                ClientRequestEntering(enItemType);
            }

        }

        /// <summary>
        /// Only the local player's copy on a client may send the request.
        /// </summary>
        public void ClientRequestEntering(ItemCodex.ItemTypes enItemType)
        {
            if (Program.GetTheGame().xLocalPlayer != xView ||
                Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            OutMessage om = CreateMessage();
            om.Write((byte)0);
            om.Write((int)enItemType);
            SendMessage(om);
        }

        /// <summary>
        /// The message header: the server adds xView's connection identifier after the two leading
        /// bytes so the right player is addressed. Callers then write their subtype byte and
        /// payload. With no network role, nothing is written here.
        /// </summary>
        public OutMessage CreateMessage()
        {
            OutMessage om = null;

            om = Program.game._Network_CreateMessage();

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                om.Write((byte)86);
                om.Write((byte)1);
                om.Write(xView.iConnectionIdentifier);
            }
            else if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                om.Write((byte)86);
                om.Write((byte)1);
            }

            return om;
        }

        public void SendMessage(OutMessage om)
        {
            // Reliable ordered delivery keeps the wait, start and end messages (subtypes 1, 2 and
            // 4) in the order they were sent.
            Program.game._Network_SendMessage(om, 6,
                Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Reads the subtype byte written after CreateMessage's header, then its payload, which
        /// differs between the client and server branches.
        /// </summary>
        public virtual void OnAdvancedNetworkMessage(InMessage msg)
        {
            Game1 game = Program.GetTheGame();

            if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                byte type = msg.ReadByte();


                // The feeding result from the server: shows an item-get watcher on the local
                // player for iTimeToShow ticks.
                if (type == 0)
                {
                    //Result
                    if (xView != game.xLocalPlayer)
                        return;

                    ItemCodex.ItemTypes enItemType = (ItemCodex.ItemTypes)msg.ReadInt32();
                    ushort iTimeToShow = msg.ReadUInt16();

                    game._Item_CreateItemGetWatcher(xView, enItemType, iTimeToShow, 1,
                        false);
                }
                else if (type == 1)
                {
                    //Wait
                    ushort iID = msg.ReadUInt16();

                    // Subtype 1 carries the ID of the enemy being baited.
                    TryCatch(Program.GetTheGame().dixEnemyList[iID].xBehaviour);
                }
                else if (type == 2)
                {
                    //Minigame time
                    if (xView != game.xLocalPlayer)
                        return;

                    // The server's start signal; the enemy ID it carries is not read.
                    EnterMiniGame();
                }
                else if (type == 4)
                {
                    //End
                    if (game.xLocalPlayer == xView)
                        return;

                    EndCatch();
                }




            }
            else if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                byte type = msg.ReadByte();

                if (type == 0)
                {
                    //Request for eating
                    ItemCodex.ItemTypes enItemType = (ItemCodex.ItemTypes)msg.ReadInt32();

                    // A return of 0 means no enemy answered the feeding, so the client receives no
                    // result.
                    int iTime = game._Enemies_CallFromFeedingPlayer(xView, enItemType);

                    if (iTime == 0)
                        return;

                    ItemCodex.ItemTypes enActualItemType = enItemType;

                    // The gift band is shown to the client as its display variant.
                    if (enItemType == ItemCodex.ItemTypes._KeyItem_GiftBand)
                        enActualItemType = ItemCodex.ItemTypes._KeyItem_GiftBand_Display;

                    OutMessage om = CreateMessage();
                    om.Write((byte)0);
                    om.Write((int)enActualItemType);
                    om.Write((ushort)iTime);
                    SendMessage(om);
                }
                else if (type == 3)
                {
                    //Request for catch choice
                    byte choice = msg.ReadByte();

                    // On the server, a remote player's copy stays in Minigame after its win,
                    // because Update returns early for non-local views. This check accepts the
                    // choice only for an active catch.
                    if (enPhase != Phase.Minigame || xBehaviour == null)
                        return;

                    Program.GetTheGame()._Enemy_TurnEnemyIntoPet(xView, xBehaviour.xOwner, choice == 0);
                    
                }
                else if (type == 4)
                {
                    //Request for ending the minigame
                    EndCatch();
                }
                else if (type == 5)
                {
                    // Sent by a client in Lose, so the server applies the loss effect the client
                    // skips.
                    EventOnLoss();
                }

            }
        }

        /// <summary>
        /// The rhythm minigame. Arrows spawn on a beat and advance by fSpeed each tick toward
        /// fPerfectAt. The player must press the matching button while the front arrow is near it.
        /// iFails counts misses and iCounter counts survived ticks; CatchMode.Update compares them
        /// with iMaxFails and iTimeToSurvive.
        /// </summary>
        public class Game
        {
            /// <summary>
            /// One prompt. fProgress is its position on the track.
            /// </summary>
            public class Arrow
            {
                public enum ArrowType
                {
                    Up,Right,Down,Left,Sword,Shield
                }
                public enum ClearGrade
                {
                    Miss,
                    Nice,
                    Great,
                    Perfect
                }

                public ArrowType enType;
                public ClearGrade enClearGrade;

                public float fProgress = 0f;
                /// <summary>
                /// 0 while active; set to 1 on a hit or -1 on a miss, then grown by Update toward
                /// 60 or -60 while the arrow stays in lxOldArrows.
                /// </summary>
                public int iCleared;

                public Arrow(ArrowType enType)
                {
                    this.enType = enType;
                }
            }

            /// <summary>
            /// Windows around fPerfectAt 103: Perfect within ±1, Great within ±4, Nice within ±10.
            /// Presses are judged only once the front arrow passes 85 (103 − 18).
            /// </summary>
            public float fPerfectAt = 103f;
            public float fPerfectMargin = 1f;
            public float fGreatMargin = 4f;
            public float fNiceMargin = 10f;
            public float fFailMargin = 18f;

            /// <summary>
            /// Active arrows are appended in spawn order and move at one speed, so index 0 is
            /// always the farthest along. Cleared or missed arrows move to lxOldArrows and keep
            /// travelling until they are dropped.
            /// </summary>
            public List<Arrow> lxActiveArrows = new List<Arrow>();
            public List<Arrow> lxOldArrows = new List<Arrow>();
            public int iFails = 0;
            public float fSpeed = 1.5f;
            public int iCounter = 0;
            public int iMaxFails = 4;
            public int iSuccess = 0;
            public int iSuccessNeeded = 30;
            public int iTimeToSurvive = 900;
            /// <summary>
            /// Ticks between main beat arrows. Off-beat arrows fall halfway between beats.
            /// </summary>
            public int iBeat = 40;
            /// <summary>
            /// Values above 1 allow off-beat arrows; higher values make them more likely.
            /// </summary>
            public int iPossibleFractions = 1;
            public Game()
            {

            }

            public Random rand = new Random();


            /// <summary>
            /// While positive, misses do not add to iFails, so several misses close together cost
            /// one fail.
            /// </summary>
            public int iFailCooldown = 0;

            /// <summary>
            /// Set to 10 on every miss and decremented each tick.
            /// </summary>
            public int iJustFailed = 0;


            /// <summary>
            /// Configures a round for the enemy type. Unlisted types keep the values left by field
            /// initializers or the previous round, except fMaxSpeed, which defaults to 2.
            /// </summary>
            public void StartNewGame(EnemyCodex.EnemyTypes enTypeOfEnemy)
            {
                float fMaxSpeed = 2f;

                if (enTypeOfEnemy == EnemyCodex.EnemyTypes.GreenSlime)
                {
                    fSpeed = 1.4f; fMaxSpeed = 1.7f;
                    iPossibleFractions = 2;

                    iTimeToSurvive = 1100;
                    iBeat = 40;
                }
                else if (enTypeOfEnemy == EnemyCodex.EnemyTypes.RedSlime)
                {
                    fSpeed = 1.5f;
                    fMaxSpeed = 1.8f;
                    iPossibleFractions = 2;

                    iTimeToSurvive = 1100;
                    iBeat = 40;
                }
                else if(enTypeOfEnemy == EnemyCodex.EnemyTypes.Rabbi)
                {
                    fSpeed = 1.1f; fMaxSpeed = 2f;
                    iPossibleFractions = 1;

                    // Evaluates to 700 ticks.
                    iTimeToSurvive = 340 * 2 + 20;
                    iBeat = 40;
                }
                else if (enTypeOfEnemy == EnemyCodex.EnemyTypes.RabbyWhite)
                {
                    fSpeed = 1.5f;
                    fMaxSpeed = 1.8f;
                    iPossibleFractions = 2;

                    iTimeToSurvive = 1100;
                    iBeat = 40;
                }
                else if(enTypeOfEnemy == EnemyCodex.EnemyTypes.Pumpkin)
                {
                    fSpeed = 1.6f; fMaxSpeed = 2f;
                    iPossibleFractions = 1;

                    iTimeToSurvive = 1100;
                    iBeat = 40;
                }
                else if(enTypeOfEnemy == EnemyCodex.EnemyTypes.GiftBoxMelee)
                {
                    fSpeed = 1.4f; fMaxSpeed = 1.6f;
                    iPossibleFractions = 3;
                    // Off-beat arrows are made rarer with the 360 gamepad.
                    if (Program.game.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
                        iPossibleFractions = 2;

                    iTimeToSurvive = 900;
                    iBeat = 30;
                }
                else if (enTypeOfEnemy == EnemyCodex.EnemyTypes.Bee)
                {
                    fSpeed = 1.4f;
                    iPossibleFractions = 3;
                    if (Program.game.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
                        iPossibleFractions = 2;

                    fMaxSpeed = 1.6f;
                    iTimeToSurvive = 900;
                    iBeat = 30;
                }
                else if (enTypeOfEnemy >= EnemyCodex.EnemyTypes.AutumnSlime &&
                    enTypeOfEnemy <= EnemyCodex.EnemyTypes.AutumnSlime2)
                {
                    fSpeed = 1.7f;
                    fMaxSpeed = 2f;
                    iPossibleFractions = 2;

                    iTimeToSurvive = 1100;
                    iBeat = 40;
                }

                // In RogueLike mode, owning more of this pet speeds the arrows up, and the
                // PetWhisperer perk slows them down by a percentage.
                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                {
                    if (CAS.LocalRogueLikeData.deniPetsOwned.ContainsKey(
                        PetCodex.EnemyTypeToNPC(enTypeOfEnemy)))
                    {
                        // Advancement is capped at 30 owned: for a GreenSlime (1.4 to 1.7) with 15
                        // owned, it is 0.5, so fSpeed becomes 1.55.
                        float fAdvancement = Math.Min(1f,
                            CAS.LocalRogueLikeData.deniPetsOwned[PetCodex.EnemyTypeToNPC(enTypeOfEnemy)] / 30f);

                        fSpeed = MathHelper.Lerp(fSpeed, fMaxSpeed, fAdvancement);
                    }

                    if(CAS.LocalRogueLikeData.IsPerkEquipped(RogueLikeMode.Perks.PetWhisperer))
                    {
                        // A perk value of 20 would scale fSpeed by 0.8.
                        fSpeed *= 1f - (SpellVariable.Get(SpellVariable.Handle.Perks_PetWhisperer_SpeedLoweredPCT) / 100f);
                    }
                }
                lxActiveArrows.Clear();
                lxOldArrows.Clear();
                iSuccess = 0;
                iCounter = 0;
                iFails = 0;

                // Every round starts with a 900-tick survival target; Perfect and Great hits in
                // Input lower it.
                iTimeToSurvive = 900;
            }

            /// <summary>
            /// Judges one press against the front arrow only. Presses before that arrow passes 85
            /// are ignored entirely. A wrong button, or a right one between 85 and 93, counts as a
            /// miss.
            /// </summary>
            public void Input(Arrow.ArrowType enType)
            {
                if (lxActiveArrows.Count > 0 && lxActiveArrows[0].fProgress > fPerfectAt - fFailMargin)
                {
                    Arrow xArrow = lxActiveArrows[0];

                    lxOldArrows.Add(xArrow);

                    Arrow.ClearGrade enGrade = Arrow.ClearGrade.Miss;
                    if (enType == xArrow.enType && lxActiveArrows[0].fProgress > fPerfectAt - fNiceMargin)
                    {
                        if (xArrow.fProgress > fPerfectAt - fPerfectMargin &&
                            xArrow.fProgress < fPerfectAt + fPerfectMargin)
                        {
                            enGrade = Arrow.ClearGrade.Perfect;
                            // Each Perfect shortens the round by 40 ticks and each Great by 15, so
                            // five Perfects bring 900 down to 700.
                            iTimeToSurvive -= 40;
                        }
                        else if (xArrow.fProgress > fPerfectAt - fGreatMargin &&
                            xArrow.fProgress < fPerfectAt + fGreatMargin)
                        {
                            enGrade = Arrow.ClearGrade.Great;
                            iTimeToSurvive -= 15;
                        }
                        else if (xArrow.fProgress > fPerfectAt - fNiceMargin &&
                            xArrow.fProgress < fPerfectAt + fNiceMargin)
                        {
                            enGrade = Arrow.ClearGrade.Nice;
                        }

                        // Once iCounter has passed the shortened target, iSuccess is set to
                        // iSuccessNeeded.
                        if (iCounter > iTimeToSurvive)
                            iSuccess = iSuccessNeeded;
                        
                    }

                    if (enGrade == Arrow.ClearGrade.Miss)
                    {
                        xArrow.iCleared = -1;
                        xArrow.enClearGrade = Arrow.ClearGrade.Miss;
                        if (iFailCooldown <= 0)
                            iFails++;

                        Program.game.xSoundSystem.PlayInterfaceCue("Rabby_DamageSolo");
                        iJustFailed = 10;
                        // A pressed miss blocks further fails for half a beat, 20 ticks at iBeat
                        // 40.
                        iFailCooldown = iBeat / 2;
                    }
                    else
                    {
                        xArrow.iCleared = 1;
                        xArrow.enClearGrade = enGrade;
                        Program.game.xSoundSystem.PlayInterfaceCue("Itempickup");
                    }

                    // The arrow is now only in lxOldArrows, where Update keeps animating it.
                    lxActiveArrows.Remove(xArrow);
                }
            }

            /// <summary>
            /// One tick: advances the counters and spawns arrows on beat. It moves every arrow and
            /// turns arrows that overshoot into misses.
            /// </summary>
            public void Update()
            {



                iCounter++;
                iJustFailed--;
                iFailCooldown--;

                // In replay playback no arrows spawn or move; CatchMode.Update applies the
                // recorded outcome instead.
                if (CAS.PlayingReplay != null)
                    return;



                // With iBeat 40, off-beat ticks are 20, 60, 100 and so on. Each spawns with chance
                // 1 in (6 − iPossibleFractions): 1 in 4 for 2, 1 in 3 for 3.
                if (iPossibleFractions > 1 && (iCounter + iBeat / 2) % iBeat == 0 && rand.Next(6 - iPossibleFractions) == 0)
                {
                    int i = rand.Next(6);
                    Arrow.ArrowType enType = (Arrow.ArrowType)i;

                    lxActiveArrows.Add(new Arrow(enType));
                }


                // rand.Next(6) covers all six ArrowType values, Sword and Shield included.
                if (iCounter % iBeat == 0)
                {
                    int i = rand.Next(6);
                    Arrow.ArrowType enType = (Arrow.ArrowType)i;

                    lxActiveArrows.Add(new Arrow(enType));
                }
                
                // Removing at i-- keeps the index on the next arrow. Old arrows are dropped at
                // progress 160.
                for (int i = 0; i < lxOldArrows.Count; i++)
                {
                    lxOldArrows[i].fProgress += fSpeed;

                    if (lxOldArrows[i].iCleared > 0 &&
                        lxOldArrows[i].iCleared < 60)
                        lxOldArrows[i].iCleared += 1;
                    else if (lxOldArrows[i].iCleared < 0 &&
                        lxOldArrows[i].iCleared > -60)
                        lxOldArrows[i].iCleared -= 1;

                    if (lxOldArrows[i].fProgress >= 160f)
                        lxOldArrows.RemoveAt(i--);
                }
                for (int i = 0; i < lxActiveArrows.Count; i++)
                {
                    lxActiveArrows[i].fProgress += fSpeed;
                    

                    // An arrow past 113 (103 + 10) can no longer earn Nice and becomes a miss. At
                    // fSpeed 1.5 that happens about 76 ticks after it spawns.
                    if (lxActiveArrows[i].fProgress > fPerfectAt + fNiceMargin)
                    {
                        lxOldArrows.Add(lxActiveArrows[i]);
                        lxActiveArrows[i].iCleared = -1;
                        lxActiveArrows[i].enClearGrade = Arrow.ClearGrade.Miss;
                        lxActiveArrows.RemoveAt(i--);
                        if (iFailCooldown <= 0)
                            iFails++;
                        
                        iJustFailed = 10;
                        // A timed-out miss blocks further fails for a quarter beat, shorter than
                        // the half beat after a wrong press.
                        iFailCooldown = iBeat / 4;

                        Program.game.xSoundSystem.PlayInterfaceCue(
                            "Rabby_DamageSolo");
                    }
                }
            }
        }
    }
}
