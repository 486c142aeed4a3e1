/*
 * Shows a confirmation popup for one Arcadia improvement and, when the player confirms, pays for
 * it and starts the build. OnAdd turns the building flag into a picture, title, text key and cost,
 * registers Render as a GUI render delegate and takes over menu input. Update fades the popup in
 * over ten calls and fades it out over ten calls after any close, then destroys it and releases
 * input. ProcessInput ignores everything until the fade-in has finished. A client cannot move to
 * the confirm button, and neither can a player whose gold is short, so for them Action can only
 * decline.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace Watchers
{
    //This watcher manages the pop up window to confirm the building of a building in "arcadia"
    public class BuildInArcadiaPopupWatcher : Watcher, ICanHazInput
    {
        /// <summary>
        /// Created in OnAdd around Render and registered for GUI rendering; its fAlpha scales every
        /// colour Render draws, Update drives it through both fades, and Update unregisters it when
        /// the close finishes.
        /// </summary>
        public DelegateRenderComponent delRender;
        /// <summary>
        /// Set by the constructor; OnAdd maps it to the popup's data, and confirming adds it to
        /// both active flag sets and, on a server, sends it in a network message.
        /// </summary>
        public FlagCodex.FlagID enBuilding;
        /// <summary>
        /// Both textures are assigned only by the matching branch in OnAdd.
        /// </summary>
        public Texture2D txBuildingPic;
        public Texture2D txTitle;
        /// <summary>
        /// 0 while open. Any close sets it to 1, and then each Update adds one, fading alpha down
        /// and sliding the popup, until 10 destroys the watcher.
        /// </summary>
        public int iClosingCounter = 0;
        /// <summary>
        /// 0 before OnAdd and 1 to 9 during the fade-in. After that it is -1 and falls by one each
        /// Update, and ProcessInput only reacts once it is negative.
        /// </summary>
        public int iAppearCounter = 0;

        /// <summary>
        /// 0 highlights decline and 1 highlights confirm. Because it starts at 0, Action declines
        /// unless the player moved over, and ProcessInput allows that move only for a non-client
        /// with enough gold.
        /// </summary>
        public int iSelection = 0;

        /// <summary>
        /// Menus library key that Render uses to look up both the description text and its font.
        /// </summary>
        public string sDescriptionHandle = "";
        /// <summary>
        /// Read from SpellVariable in OnAdd. It is compared with saved gold to colour the digits,
        /// to allow moving to confirm, and again before paying.
        /// </summary>
        public int iBuildCost = 0;

        /// <summary>
        /// Only stores the flag. Textures, cost and the render component come from OnAdd, so Render
        /// cannot run before the watcher is added.
        /// </summary>
        public BuildInArcadiaPopupWatcher(FlagCodex.FlagID enBuilding)
        {
            this.enBuilding = enBuilding;
        }

        /// <summary>
        /// Runs every frame through delRender. It draws the base, picture, gold panel, both
        /// buttons, title, description, cost digits and, for clients, a warning box, and every
        /// element gets the same shake offset.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            // During the fade-in Y is 20 divided by iAppearCounter, truncated: 1 gives 20, 2 gives
            // 10, 5 gives 4 and 9 gives 2, so the popup drops into place.
            Vector2 vShakeOffset = new Vector2(0, 0);

            if (iAppearCounter > 0)
                vShakeOffset.Y = (int)(1.0f / iAppearCounter * 20.0f);
            // During the fade-out the expression reduces to iClosingCounter, so the popup slides
            // down 1 to 9 pixels. This check comes second, so it would win if both counters were
            // positive.
            if (iClosingCounter > 0)
                vShakeOffset.Y = (int)((iClosingCounter / 10.0f) * 10.0f);

            //BASE
            spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Build_InterfaceBase, new Vector2(153, 85) + vShakeOffset, null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(txBuildingPic, new Vector2(236, 96) + vShakeOffset, null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            //COST
            spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Build_InterfaceGold, new Vector2(211, 270) + vShakeOffset, null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            //BUTTONS
            spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Build_InterfaceConfirm, new Vector2(375, 274) + vShakeOffset, null,
                ((iSelection == 1) ? Color.White : Color.Gray) * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            // Only the button that matches iSelection is drawn white; the other is grey.
            spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Build_InterfaceDecline, new Vector2(406, 274) + vShakeOffset, null,
                ((iSelection == 0) ? Color.White : Color.Gray) * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            //TITLE
            spriteBatch.Draw(txTitle, new Vector2(322, 85) + vShakeOffset, null, Color.White * delRender.fAlpha, 0f, txTitle.PointToVector2(), 1f, SpriteEffects.None, 0f);

            //DESCRIPTION
            SpriteFont xFont = CAS.GetAppropriateFont("Menus", sDescriptionHandle, FontManager.FontType.Bold10);
            string sDescription = SoG.CAS.GetLibraryText("Menus", sDescriptionHandle);

            // The description is fitted to 230 pixels wide in the bold font chosen for this handle
            // before it is drawn.
            sDescription = Utility.String_CutToSize(sDescription, 230, xFont);

            Vector2 vTextBase = new Vector2(209, 200) + vShakeOffset;
            // The same string is drawn first one pixel down and right in half-transparent black,
            // which gives a drop shadow under the white copy.
            spriteBatch.DrawString(xFont, sDescription, vTextBase + Vector2.One, Color.Black * 0.5f * delRender.fAlpha);
            spriteBatch.DrawString(xFont, sDescription, vTextBase, Color.White * delRender.fAlpha);

            //COST
            Vector2 vTextBase2 = new Vector2(209 + 29, 200 + 76) + vShakeOffset;

            // Each character of the cost becomes a digit texture, placed 10 pixels apart from
            // (238, 276) plus the shake. A cost of 150 draws images 1, 5 and 0 at x offsets 0, 10
            // and 20.
            string sInfo = iBuildCost.ToString();
            Texture2D[] txNumbers = RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore;
            // The digits turn red when the cost is above the local roguelike saved gold: a cost of
            // 150 shows red with 100 gold and orange with 150.
            if (iBuildCost > SoG.Program.game.xGlobalData.xLocalRoguelikeData.iSavedGold)
                txNumbers = RogueLikeUniqueResources.txRogueLike_ScoreMini_RedScore;

            for (int i = 0; i < sInfo.Length; i++)
            {
                // Each character picks the texture at its own digit index; for a non-negative
                // cost, only '9' reaches the final branch.
                if (sInfo[i] == '0')
                    spriteBatch.Draw(txNumbers[0], vTextBase2 + new Vector2(10 * i, 0), null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                else if (sInfo[i] == '1')
                    spriteBatch.Draw(txNumbers[1], vTextBase2 + new Vector2(10 * i, 0), null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                else if (sInfo[i] == '2')
                    spriteBatch.Draw(txNumbers[2], vTextBase2 + new Vector2(10 * i, 0), null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                else if (sInfo[i] == '3')
                    spriteBatch.Draw(txNumbers[3], vTextBase2 + new Vector2(10 * i, 0), null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                else if (sInfo[i] == '4')
                    spriteBatch.Draw(txNumbers[4], vTextBase2 + new Vector2(10 * i, 0), null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                else if (sInfo[i] == '5')
                    spriteBatch.Draw(txNumbers[5], vTextBase2 + new Vector2(10 * i, 0), null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                else if (sInfo[i] == '6')
                    spriteBatch.Draw(txNumbers[6], vTextBase2 + new Vector2(10 * i, 0), null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                else if (sInfo[i] == '7')
                    spriteBatch.Draw(txNumbers[7], vTextBase2 + new Vector2(10 * i, 0), null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                else if (sInfo[i] == '8')
                    spriteBatch.Draw(txNumbers[8], vTextBase2 + new Vector2(10 * i, 0), null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                else
                    spriteBatch.Draw(txNumbers[9], vTextBase2 + new Vector2(10 * i, 0), null, Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }

            // Clients see a warning box drawn over the popup. This matches ProcessInput, which
            // never lets a client move to confirm.
            if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                string sText = CAS.GetLibraryText("Menus", "ArcadeMode_Building_ClientCantBuild");
                xFont = CAS.GetAppropriateFont("Menus", "ArcadeMode_Building_ClientCantBuild", FontManager.FontType.Reg7);
                sText = Utility.String_CutToSize(sText, 112, xFont);

                // The box is the measured text size plus 30 by 20 pixels of padding, centred about
                // x 512 (shifted 3 right) and y 237.
                Vector2 vMenuBoxSize = xFont.MeasureString(sText);
                Rectangle rctMenuBox = new Rectangle(512 - (int)(vMenuBoxSize.X / 2f) + 3, (int)(237 - vMenuBoxSize.Y / 2f), (int)(vMenuBoxSize.X) + 30, (int)(vMenuBoxSize.Y) + 20);
                GUI.RenderBoxTypeD(spriteBatch, delRender.fAlpha, rctMenuBox);
                // The warning notice sits centred on the box's top edge, 4 pixels above it; the
                // text is inset 15 by 12 and has a 1 pixel shadow at 0.3 black.
                spriteBatch.Draw(GUI.txWarningNotice, new Vector2(rctMenuBox.X + rctMenuBox.Width / 2, rctMenuBox.Top - 4), null, Color.White * delRender.fAlpha, 0f, GUI.txWarningNotice.PointToVector2(), 1f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(xFont, sText, new Vector2(rctMenuBox.X + 15 + 1, rctMenuBox.Y + 12 + 1), Color.Black * 0.3f * delRender.fAlpha);
                spriteBatch.DrawString(xFont, sText, new Vector2(rctMenuBox.X + 15, rctMenuBox.Y + 12), Color.White * delRender.fAlpha);
            }
        }

        /// <summary>
        /// Runs when the watcher is added. It starts rendering at alpha 0 and begins the fade-in,
        /// takes the game's stolen-input slot so ProcessInput receives menu input, then fills in
        /// the building's data.
        /// </summary>
        public override void OnAdd()
        {
            delRender = new DelegateRenderComponent(Render);
            Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);
            delRender.fAlpha = 0;
            iAppearCounter = 1;

            Program.game.xStolenInput = this;

            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");

            // Each branch sets the picture loaded from region content, the localised title, the
            // description key and the cost for one flag. The two tree-clearing flags share a title
            // but differ in picture, text and cost.
            if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_Alchemist)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/remedi");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_Alchemist;
                sDescriptionHandle = "ArcadeMode_Building_AlchemistDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Alchemist);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_Aquarium)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/aquarium");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_Aquarium;
                sDescriptionHandle = "ArcadeMode_Building_AquariumDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Aquarium);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_Arena)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/arena");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_Arena;
                sDescriptionHandle = "ArcadeMode_Building_ArenaDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Arena);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_Bank)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/bank");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_Bank;
                sDescriptionHandle = "ArcadeMode_Building_BankDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Bank);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_BridgeBuilt)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/bridge");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_BridgeRepair;
                sDescriptionHandle = "ArcadeMode_Building_BridgeRepairDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_RepairBridge);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_Cinema)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/cinema");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_Cinema;
                sDescriptionHandle = "ArcadeMode_Building_CinemaDescription_Disabled";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Cinema);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_ClockTower)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/clocktower");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_ClockTower;
                sDescriptionHandle = "ArcadeMode_Building_ClockTowerDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_ClockTower);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_Dojo)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/dojo");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_Dojo;
                sDescriptionHandle = "ArcadeMode_Building_DojoDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Dojo);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_FaeTree)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/faetree");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_FaeTree;
                sDescriptionHandle = "ArcadeMode_Building_FaeTreeDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_FaeTree);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_Farm)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/farm");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_Farm;
                sDescriptionHandle = "ArcadeMode_Building_FarmDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Farm);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_Tavern)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/inn");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_Tavern;
                sDescriptionHandle = "ArcadeMode_Building_TavernDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Tavern);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_Park)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/park");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_Park;
                sDescriptionHandle = "ArcadeMode_Building_ParkDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Park);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/playerhouse");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_YourHouse;
                sDescriptionHandle = "ArcadeMode_Building_YourHouseDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_PlayerHouse);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_Statue)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/statue");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_Statue;
                sDescriptionHandle = "ArcadeMode_Building_StatuePiedestalDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Statue);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_Well)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/well");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_Well;
                sDescriptionHandle = "ArcadeMode_Building_WellDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Well);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/treesright");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_ClearTrees;
                sDescriptionHandle = "ArcadeMode_Building_ClearTreesEastDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_ClearTreesRight);
            }
            else if (enBuilding == FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared)
            {
                txBuildingPic = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/build/treesbot");
                txTitle = RenderMaster.xLocalizedTextures.txArcadeMode_BuildTitle_ClearTrees;
                sDescriptionHandle = "ArcadeMode_Building_ClearTreesSouthDescription";
                iBuildCost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_ClearTreesBot);
            }
        }

        /// <summary>
        /// Returns at once while closing or until the fade-in has finished. Otherwise Action acts
        /// on the highlighted button, back or menu closes, and left or right toggles the selection.
        /// </summary>
        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            // iAppearCounter above -1 covers both the state before OnAdd (0) and the fade-in (1 to
            // 9).
            if (iClosingCounter > 0 || iAppearCounter > -1)
                return;
            if (xMenuInput.Action.bPressed)
            {
                // Confirming with too little gold does nothing at all: no sound, no close, and the
                // popup stays open.
                if (iSelection == 1)
                {
                    //First check, do we even have the money?
                    if (SoG.Program.game.xGlobalData.WorldRelevantData.iSavedGold >= iBuildCost)
                    {
                        SoG.Program.game.xSoundSystem.PlayInterfaceCue("Buy_item");

                        // Only a server writes this message: two single bytes labelled by their
                        // comments, then the flag as a 16-bit value, so the flag must fit a ushort
                        // to arrive intact. ReliableOrdered keeps it from being lost or reordered
                        // on its channel.
                        if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            SoG.OutMessage xMessage = SoG.Program.game._Network_CreateMessage();
                            
                            xMessage.Write((byte)255);//Special
                            xMessage.Write((byte)33);//Arcade Build Start
                            xMessage.Write((ushort)enBuilding);

                            SoG.Program.game._Network_SendMessage(xMessage, SoG.SequenceChannel.StateStuff_4, Lidgren.Network.NetDeliveryMethod.ReliableOrdered );
                        }
                        
                        //Act on it!
                        SoG.Program.game.xGameSessionData.henActiveFlags.Add(enBuilding);
                        // The flag is added to both sets before the Arcadia reload below, so it is
                        // already present when that reload runs.
                        SoG.Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add(enBuilding);//<-Yes. We want to save this.
                        // Records this flag as the session's building in progress, next to
                        // starting the fade-to-black build cutscene.
                        SoG.Program.game.xGameSessionData.xRogueLikeSession.enBuildingInProgress = enBuilding;

                        SoG.Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._RogueLike_BuildFadeToBlack);
                        // The cost is taken from the local roguelike gold, the same value Render
                        // uses to colour the digits.
                        SoG.Program.game.xGlobalData.xLocalRoguelikeData.iSavedGold -= iBuildCost;
                        // The build's cutscene is blank here, so Arcadia is reloaded as its
                        // instruction 3 does: the building then stands and its sign is gone.
                        SoG.Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().OnInstruction(3);
                        // This close path starts the fade-out without setting the exit locks that
                        // the decline and back paths set.
                        iClosingCounter = 1;
                        return;
                    }
                }
                else
                {
                    // Declining closes the popup the same way as the back or menu press below.
                    iClosingCounter = 1;
                    SoG.Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    // The attack, shield and both spell inputs each get a menu exit lock of 30.
                    // These are set on the game input, not the menu input.
                    xGameInput.Attack.iMenuExitLock = 30;
                    xGameInput.Shield.iMenuExitLock = 30;
                    xGameInput.Spell02.iMenuExitLock = 30;
                    xGameInput.Spell01.iMenuExitLock = 30;
                }
            }
            else if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
            {
                iClosingCounter = 1;
                SoG.Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xGameInput.Attack.iMenuExitLock = 30;
                xGameInput.Shield.iMenuExitLock = 30;
                xGameInput.Spell02.iMenuExitLock = 30;
                xGameInput.Spell01.iMenuExitLock = 30;
            }
            else if (xMenuInput.Right.bPressed || xMenuInput.Left.bPressed)
            {
                // The selection moves only for a non-client whose saved gold covers the cost;
                // otherwise it stays on decline.
                if (SoG.CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (SoG.Program.game.xGlobalData.WorldRelevantData.iSavedGold >= iBuildCost)
                    {
                        // With two buttons, (iSelection + 1) % 2 turns 0 into 1 and 1 into 0, so
                        // left and right do the same thing.
                        iSelection = ((iSelection + 1) % 2);
                        SoG.Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                }
            }
        }

        /// <summary>
        /// Advances the closing and appearing counters by one step per call and sets alpha from
        /// whichever is active.
        /// </summary>
        public override void Update()
        {
            if (iClosingCounter > 0)
            {
                iClosingCounter++;
                // Alpha falls by 0.1 per Update: a counter of 2 gives 0.8, 5 gives 0.5, and at 10
                // alpha reaches 0 just as the watcher is destroyed.
                delRender.fAlpha = 1.0f - (iClosingCounter / 10.0f);
                if (iClosingCounter >= 10.0f)
                {
                    // Marks the watcher for destruction and unregisters rendering. Input is handed
                    // back only if this popup still holds it, so an owner set in the meantime is
                    // left in place.
                    bToBeDestroyed = true;
                    delRender.Unregister();
                    if (SoG.Program.game.xStolenInput == this)
                    {
                        SoG.Program.game.xStolenInput = null;
                    }
                }
            }
            if (iAppearCounter > 0)
            {
                iAppearCounter++;
                // Alpha rises 0.2, 0.3 and so on, reaching 1.0 when the counter hits 10, nine
                // Updates after OnAdd.
                delRender.fAlpha = iAppearCounter / 10f;
                if (iAppearCounter >= 10)
                {
                    // -1 marks the fade-in as done and unlocks ProcessInput. The return skips the
                    // decrement branch on this call.
                    iAppearCounter = -1;
                    return;
                }
            }
            else if (iAppearCounter < 0)
                iAppearCounter--;
        }

        /// <summary>
        /// Releases the stolen input if the watcher is removed while still holding it, for example
        /// if it is removed before its close finishes.
        /// </summary>
        public override void OnRemove()
        {
            if (SoG.Program.game.xStolenInput == this)
            {
                SoG.Program.game.xStolenInput = null;
            }
        }
    }
}
