/*
 * Shows a fade-in menu of on/off choices for which Arcadia progress to keep, then applies the
 * choices to the local save data once the player confirms. OnAdd fills denbChoices with defaults
 * and lists the rows to display, registers Render as a GUI render component and sets itself as
 * Program.game.xStolenInput. Update drives the fade-in, and ProcessInput ignores input until that
 * fade has finished. On the row toggle it flips one entry in denbChoices. On the Apply row it
 * clears or trims the matching parts of CAS.LocalRogueLikeData and the trophy set, then starts a
 * fade-out after which Update unregisters the renderer, marks the watcher for destruction and
 * releases the input slot.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using System.Collections.Generic;
using static SoG.Trophies;
namespace Watchers
{
public class ChooseKeptProgressInArcadia : Watcher, ICanHazInput
{
    /// <summary>
    /// Keys of denbChoices; the order rows appear on screen comes from lenChoicesAsList, not from
    /// these values.
    /// </summary>
    public enum Options : int
    {
        KeepGold,
        KeepAchievements,
        KeepCosmetics,
        KeepPerks,
        KeepEssence,
        KeepQuests,
        KeepScoreCosmetics
    }
    public bool bKeepGold;
    public bool bKeepPerks;
    public bool bKeepAchievements = true;
    public bool bKeepCosmetics = true;
    public bool bKeepEssence;
    public bool bKeepQuests;
    /// <summary>
    /// Current keep/discard state per option; OnAdd gives every Options value a key, KeepGold
    /// included, so each lookup in Render and ProcessInput finds one.
    /// </summary>
    public Dictionary<ChooseKeptProgressInArcadia.Options, bool> denbChoices = new Dictionary<ChooseKeptProgressInArcadia.Options, bool>();
    /// <summary>
    /// Rows in display order: index i is drawn as row i, and an iSelection equal to Count means the
    /// Apply row below them.
    /// </summary>
    public List<ChooseKeptProgressInArcadia.Options> lenChoicesAsList = new List<ChooseKeptProgressInArcadia.Options>();
    public DelegateRenderComponent delRender;
    /// <summary>
    /// 0 while the menu is open; Apply sets it to 1 and Update counts it up to 10 to fade out and
    /// remove the menu.
    /// </summary>
    public int iClosingCounter;
    /// <summary>
    /// Set to 1 in OnAdd; Update counts it up to 10 for the fade-in, then makes it negative, which
    /// is the state ProcessInput waits for before reading input.
    /// </summary>
    public int iAppearCounter;
    /// <summary>
    /// Ranges from 0 to lenChoicesAsList.Count inclusive, the top value being the Apply row.
    /// </summary>
    public int iSelection;
    public ChooseKeptProgressInArcadia()
    {
    }
    public void Render(SpriteBatch spriteBatch)
    {
        Vector2 v2Zero = new Vector2(0f, 0f);
        if (this.iAppearCounter > 0)
        {
            // Slide-in offset is 20 divided by the counter, truncated: 20 px at counter 1, 10 px
            // at 2, 2 px at 9; once the counter is negative this branch is skipped and the offset
            // is 0.
            v2Zero.Y = (int)(1f / iAppearCounter * 20f);
        }
        if (this.iClosingCounter > 0)
        {
            // The expression reduces to the counter itself, so while closing the contents drop 1
            // px per frame, up to 9 px before removal.
            v2Zero.Y = (int)(iClosingCounter / 10f * 10f);
        }
        GUI.RenderBoxTypeC(spriteBatch, this.delRender.fAlpha, new Rectangle(168, 94, 335, 203));
        for (int i = 0; i < this.lenChoicesAsList.Count; i++)
        {
            ChooseKeptProgressInArcadia.Options options = this.lenChoicesAsList[i];
            string text = "";
            if (options == ChooseKeptProgressInArcadia.Options.KeepAchievements)
            {
                text = "ArcadeMode_KeepProgress_Achievements";
            }
            else if (options == ChooseKeptProgressInArcadia.Options.KeepCosmetics)
            {
                text = "ArcadeMode_KeepProgress_MoldedCosmetics";
            }
            else if (options == ChooseKeptProgressInArcadia.Options.KeepPerks)
            {
                text = "ArcadeMode_KeepProgress_Perks";
            }
            else if (options == ChooseKeptProgressInArcadia.Options.KeepQuests)
            {
                text = "ArcadeMode_KeepProgress_Quests";
            }
            else if (options == ChooseKeptProgressInArcadia.Options.KeepScoreCosmetics)
            {
                text = "ArcadeMode_KeepProgress_ScoreCosmetics";
            }
            else if (options == ChooseKeptProgressInArcadia.Options.KeepEssence)
            {
                text = "ArcadeMode_KeepProgress_Essence";
            }
            Color color = this.iSelection == i ? Color.White : Color.Gray;
            // The confirm icon marks an option as kept, the decline icon as discarded.
            Texture2D texture = this.denbChoices[options] ? RogueLikeUniqueResources.txRogueLike_Build_InterfaceConfirm : RogueLikeUniqueResources.txRogueLike_Build_InterfaceDecline;
            // Rows are 28 px apart starting at y 113, so six rows run from 113 to 253.
            Vector2 position = new Vector2(196f, 113 + i * 28) + v2Zero;
            spriteBatch.Draw(texture, position, null, color * this.delRender.fAlpha, 0f, Utility.PointToVector2(texture), 1f, SpriteEffects.None, 0f);
            SpriteFont appropriateFont = CAS.GetAppropriateFont("Menus", text, FontManager.FontType.Bold8Spacing1);
            string libraryText = CAS.GetLibraryText("Menus", text);
            // The label sits 29 px right of the icon, with its origin at half the text height so
            // it is vertically centered on the row.
            Program.game._RenderMaster_RenderTextWithOutline(appropriateFont, libraryText, position + new Vector2(29f, 0f), new Vector2(0f, (int)(appropriateFont.MeasureString(libraryText).Y / 2f)), 1f, color * this.delRender.fAlpha, Color.Black * 0.35f * this.delRender.fAlpha, false);
        }
        Color color2 = (this.iSelection == this.lenChoicesAsList.Count) ? Color.White : Color.Gray;
        SpriteFont appropriateFont2 = CAS.GetAppropriateFont("Menus", "InGameMenu_HelpBar_Apply", FontManager.FontType.Bold8Spacing1);
        string libraryText2 = CAS.GetLibraryText("Menus", "InGameMenu_HelpBar_Apply");
        // Apply is placed one row below the last option (y 281 for six rows) and is highlighted
        // when iSelection equals the row count.
        Vector2 position2 = new Vector2(225f, 113 + this.lenChoicesAsList.Count * 28) + v2Zero;
        Program.game._RenderMaster_RenderTextWithOutline(appropriateFont2, libraryText2, position2, new Vector2(0f, (int)(appropriateFont2.MeasureString(libraryText2).Y / 2f)), 1f, color2 * this.delRender.fAlpha, Color.Black * 0.35f * this.delRender.fAlpha, false);
    }
    public override void OnAdd()
    {
        // Defaults keep achievements and cosmetics and discard everything else; changing these
        // changes what a player who only presses Apply keeps.
        this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepAchievements] = true;
        this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepCosmetics] = true;
        this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepPerks] = false;
        this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepEssence] = false;
        this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepQuests] = false;
        this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepScoreCosmetics] = false;
        this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepGold] = false;
        // The order of these adds is the on-screen row order and the index range iSelection walks.
        this.lenChoicesAsList.Add(ChooseKeptProgressInArcadia.Options.KeepAchievements);
        this.lenChoicesAsList.Add(ChooseKeptProgressInArcadia.Options.KeepCosmetics);
        this.lenChoicesAsList.Add(ChooseKeptProgressInArcadia.Options.KeepScoreCosmetics);
        this.lenChoicesAsList.Add(ChooseKeptProgressInArcadia.Options.KeepPerks);
        this.lenChoicesAsList.Add(ChooseKeptProgressInArcadia.Options.KeepEssence);
        this.lenChoicesAsList.Add(ChooseKeptProgressInArcadia.Options.KeepQuests);
        this.delRender = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(this.Render));
        Program.game.xRenderMaster.RegisterGUIRenderComponent(this.delRender);
        // Starts fully transparent; Update raises fAlpha as iAppearCounter climbs.
        this.delRender.fAlpha = 0f;
        this.iAppearCounter = 1;
        // Claims the input slot so menu input reaches ProcessInput; Update and OnRemove release it
        // only if this watcher still holds it.
        Program.game.xStolenInput = this;
        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
    }
    public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
    {
        // Blocks input during the fade-in (counter 1 to 9) and after Apply; a counter of 0, as
        // before OnAdd, is also blocked.
        if (this.iClosingCounter > 0 || this.iAppearCounter > -1)
        {
            return;
        }
        if (xMenuInput.Action.bPressed)
        {
            if (this.iSelection < this.lenChoicesAsList.Count)
            {
                // Any row other than Apply simply flips its option.
                this.denbChoices[this.lenChoicesAsList[this.iSelection]] = !this.denbChoices[this.lenChoicesAsList[this.iSelection]];
                Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
            }
            else
            {
                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                // Apply: marks Arcadia as completed, then removes every discarded category from
                // the save data.
                CAS.LocalRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID.__Key_RogueLike_AlreadyCompletedArcadia);
                if (this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepGold])
                {
                    CAS.LocalRogueLikeData.iSavedGold += Program.game._RogueLike_CalculateValueOfProgressInGold();
                }
                // Discarding achievements clears all trophies, which also drops the essence
                // trophies, so the essence-only removal runs only when achievements are kept.
                if (!this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepAchievements])
                {
                    CAS.LocalPlayer.xJournalInfo.henAwardedTrophies.Clear();
                }
                else if (!this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepEssence])
                {
                    CAS.LocalPlayer.xJournalInfo.henAwardedTrophies.Remove(TrophyTypes.SlimeEssence);
                    CAS.LocalPlayer.xJournalInfo.henAwardedTrophies.Remove(TrophyTypes.VineEssence);
                    CAS.LocalPlayer.xJournalInfo.henAwardedTrophies.Remove(TrophyTypes.SnowEssence);
                    CAS.LocalPlayer.xJournalInfo.henAwardedTrophies.Remove(TrophyTypes.UnderwaterEssence);
                    CAS.LocalPlayer.xJournalInfo.henAwardedTrophies.Remove(TrophyTypes.SandEssence);
                }
                if (!this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepQuests])
                {
                    // Discarding quests clears both completed-quest lists and also removes a fixed
                    // set of transferable items.
                    CAS.LocalRogueLikeData.lenCompletedQuests.Clear();
                    CAS.LocalRogueLikeData.lenRemoteCompletedQuests.Clear();
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Furniture_Carpet_RedGigaSlimeCarpet);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Furniture_WallDecor_Decor_RedFish);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Usable_ButterflySummoner);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Furniture_Chair_SlimeBeanBag);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Furniture_BigStuff_BeerBarrel);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Furniture_BeerBarrel_OBSOLETE);
                }
                if (!this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepScoreCosmetics])
                {
                    // Score cosmetics are removed from both the transferable-item list and the
                    // score-reward list.
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Hat_Paperbag);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Facegear_EyebrowsAngry);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Hat_CatEars);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Facegear_FancyBeard);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Hat_Turban);
                    CAS.LocalRogueLikeData.lenAquiredScoreRewards.Remove(ItemCodex.ItemTypes._Hat_Paperbag);
                    CAS.LocalRogueLikeData.lenAquiredScoreRewards.Remove(ItemCodex.ItemTypes._Facegear_EyebrowsAngry);
                    CAS.LocalRogueLikeData.lenAquiredScoreRewards.Remove(ItemCodex.ItemTypes._Hat_CatEars);
                    CAS.LocalRogueLikeData.lenAquiredScoreRewards.Remove(ItemCodex.ItemTypes._Facegear_FancyBeard);
                    CAS.LocalRogueLikeData.lenAquiredScoreRewards.Remove(ItemCodex.ItemTypes._Hat_Turban);
                }
                if (!this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepEssence])
                {
                    CAS.LocalRogueLikeData.iEssence = 0;
                }
                if (!this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepPerks])
                {
                    // Discarding perks also resets to a single perk slot with all three slot
                    // values emptied.
                    CAS.LocalRogueLikeData.lenPerksOwned.Clear();
                    CAS.LocalRogueLikeData.iPerkSlots = 1;
                    CAS.LocalRogueLikeData.enPerkSlot01 = RogueLikeMode.Perks.None;
                    CAS.LocalRogueLikeData.enPerkSlot02 = RogueLikeMode.Perks.None;
                    CAS.LocalRogueLikeData.enPerkSlot03 = RogueLikeMode.Perks.None;
                }
                if (!this.denbChoices[ChooseKeptProgressInArcadia.Options.KeepCosmetics])
                {
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Hat_Earmuffs);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Hat_Beret);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Hat_BunnyEars);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Hat_HornedCap);
                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Remove(ItemCodex.ItemTypes._Hat_HoodOfDarkness);
                }
                // Begins the fade-out; the next ProcessInput call returns early.
                this.iClosingCounter = 1;
            }
        }
        // Up and Down are still handled in the same call that pressed Apply, since the closing
        // guard only runs at the top.
        if (xMenuInput.Up.bPressed)
        {
            this.iSelection--;
            // Wraps both ways over Count + 1 positions: with six rows, Up from 0 goes to 6 (Apply)
            // and Down from 6 returns to 0.
            if (this.iSelection < 0)
            {
                this.iSelection = this.lenChoicesAsList.Count;
            }
            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
        }
        if (xMenuInput.Down.bPressed)
        {
            this.iSelection++;
            if (this.iSelection > this.lenChoicesAsList.Count)
            {
                this.iSelection = 0;
            }
            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
        }
    }
    public override void Update()
    {
        if (this.iClosingCounter > 0)
        {
            this.iClosingCounter++;
            // Alpha falls 0.1 per frame: counter 2 gives 0.8 and counter 10 gives 0, the frame the
            // watcher is removed.
            this.delRender.fAlpha = 1f - iClosingCounter / 10f;
            if (iClosingCounter >= 10f)
            {
                // Teardown unregisters the renderer and releases the input slot in the same frame
                // the fade reaches zero.
                this.bToBeDestroyed = true;
                this.delRender.Unregister();
                if (Program.game.xStolenInput == this)
                {
                    Program.game.xStolenInput = null;
                }
            }
        }
        if (this.iAppearCounter > 0)
        {
            this.iAppearCounter++;
            // Alpha rises 0.1 per frame and reaches 1.0 at counter 10.
            this.delRender.fAlpha = iAppearCounter / 10f;
            if (this.iAppearCounter >= 10)
            {
                // Returning here skips the negative branch below on the frame the fade-in ends.
                this.iAppearCounter = -1;
                return;
            }
        }
        else if (this.iAppearCounter < 0)
        {
            // Keeps counting down every frame; ProcessInput only checks that the value is not
            // above -1, so any negative value leaves input enabled.
            this.iAppearCounter--;
        }
    }
    public override void OnRemove()
    {
        // Releases input only if this watcher still owns it, so a later owner's claim is not
        // cleared.
        if (Program.game.xStolenInput == this)
        {
            Program.game.xStolenInput = null;
        }
    }
}
}
