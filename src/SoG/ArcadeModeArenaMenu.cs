/*
 * Runs the arena boss-practice menu: a category dashboard, a three-column grid of boss encounters
 * and a row of saved player snapshots to fight as, and finally builds a one-room boss floor for
 * the chosen encounter. EnterMenu fills the encounter list from the highest floor reached and
 * registers delRender. Its Render draws whichever state is active, with character select checked
 * first, then the list, then the dashboard, and its PreRender draws the snapshot portraits once
 * per queuing. Interface steps the fade counter and then handles input for the active state;
 * locking in a snapshot starts a waiting phase that calls StartChallenge once every player in
 * dixPlayers has an entry in dbyxChosenCharacters. Every network message here starts with the
 * bytes 255 and 38, then a subtype byte whose value matches one of the MSG_ constants, and goes
 * reliably ordered on StateStuff_4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Lidgren.Network;
using static SoG.RogueLikeMode;

namespace SoG
{
    /// <summary>
    /// Menu states are plain flags rather than one enum: bInCharacterSelect wins over bInList in
    /// both Render and Interface, and the dashboard shows only when both are false, so clearing
    /// bInCharacterSelect while bInList stays true drops back to the boss grid.
    /// </summary>
    public class ArcadeModeArenaMenu : GenericMenu
    {
        /// <summary>
        /// Subtype values for the third byte of the menu's network messages; the writes below use
        /// the literal numbers 0, 1 and 2, which equal these three constants in order.
        /// </summary>
        public const byte MSG_SENDPLAYERSNAPSHOT = 0;
        public const byte MSG_PLAYER_CONFIRM = 1;
        public const byte MSG_PLAYER_CANCELED = 2;

        /// <summary>
        /// Loads the four static textures this class draws; must run before any Render call, since
        /// Render reads them without a null check.
        /// </summary>
        public static void Init(ContentManager Content)
        {
            txCategoryBossPractice = Content.Load<Texture2D>("GUI/HUD/Roguelike/Arena/bosspractice");
            txSelectionBKG_NotSelected = Content.Load<Texture2D>("GUI/HUD/Roguelike/Arena/boss_select01");
            txSelectionBKG_Selected = Content.Load<Texture2D>("GUI/HUD/Roguelike/Arena/boss_select02");
            txCharacterSelect = Content.Load<Texture2D>("GUI/HUD/Roguelike/Arena/character_select");
        }

        public static Texture2D txCategoryBossPractice;
        public static Texture2D txSelectionBKG_NotSelected;
        public static Texture2D txSelectionBKG_Selected;
        public static Texture2D txCharacterSelect;

        /// <summary>
        /// One display per entry of lxSnapShots, built in the same order, so index j in both lists
        /// refers to the same character; Render relies on this pairing.
        /// </summary>
        public List<GlobalData.MainMenu.CharacterDisplay> lxCharacterDisplays = new List<GlobalData.MainMenu.CharacterDisplay>();
        /// <summary>
        /// Snapshots offered in character select; filled either by the encounter constructor or by
        /// confirming a boss in the list.
        /// </summary>
        public List<PlayerView> lxSnapShots;
        /// <summary>
        /// Encounter that character select shows and that StartChallenge receives; hosts set it
        /// from the list, while the encounter constructor sets it directly.
        /// </summary>
        public Room.BossEncounters enSelectedEncounter;
        /// <summary>
        /// Zero until Action locks in a character, then counts up once per Interface call while
        /// waiting; Render darkens unselected cards and shows the waiting box only while it is
        /// above zero.
        /// </summary>
        public int iLockInCounter;

        /// <summary>
        /// Dashboard category: 0 is boss practice, 1 is the second tile; Interface only acts on 0.
        /// </summary>
        public int iSelectedCategory = 0;
        public bool bInList = false;
        public bool bInCharacterSelect = false;
        /// <summary>
        /// Grid order follows insertion order in EnterMenu, and an index maps to column index % 3
        /// and row index / 3.
        /// </summary>
        public List<Room.BossEncounters> lenBossEncountersAvailable = new List<Room.BossEncounters>();
        /// <summary>
        /// Index into lenBossEncountersAvailable; the navigation code keeps it between 0 and Count
        /// - 1.
        /// </summary>
        public int iListSelection = 0;
        /// <summary>
        /// Index into lxCharacterDisplays and lxSnapShots; reset to 0 whenever the list selection
        /// moves.
        /// </summary>
        public int iSelectedCharacter = 0;
        /// <summary>
        /// Chosen snapshot per player, keyed by byPlayerNumberOnServer; within this class only the
        /// non-client lock-in adds an entry, and EnterMenu and every cancel path clear it.
        /// </summary>
        public Dictionary<byte, PlayerView> dbyxChosenCharacters = new Dictionary<byte, PlayerView>();
        public Dictionary<byte, bool> dbybMultiplayerConfirmation = new Dictionary<byte, bool>();
        /// <summary>
        /// Set by the encounter constructor when there are no snapshots to pick; Interface then
        /// only calls ExitMenu.
        /// </summary>
        public bool bAutoAbort = false;
        /// <summary>
        /// Fade state: positive counts 1 to 9 while appearing, negative counts -1 to -9 while
        /// leaving, and 0 means fully shown.
        /// </summary>
        public int iAppearCounter = 0;
        /// <summary>
        /// Modal warning shown when a client presses Action in the list; while set, Interface waits
        /// for Action or MenuBack to dismiss it.
        /// </summary>
        public bool bInClientWarning;
        /// <summary>
        /// Modal warning shown when a player stands outside the required area; handled like
        /// bInClientWarning.
        /// </summary>
        public bool bInProximityWarning;
        /// <summary>
        /// Set only by the encounter constructor; blocks the MenuButton exit and every MenuBack
        /// cancel in character select and the waiting phase.
        /// </summary>
        public bool bClientInForcedSelect = false;
        /// <summary>
        /// First visible grid row; the grid shows two rows, rows iScrollOffset and iScrollOffset +
        /// 1.
        /// </summary>
        public int iScrollOffset = 0;

        /// <summary>
        /// Waiting phase: 0 not locked in, 1 locked in and waiting for all choices, 2 choices sent
        /// to the other players, 3 challenge started; Interface returns early for any value above
        /// 0.
        /// </summary>
        public int iWaitingForOthers;
        /// <summary>
        /// Static, so the list position survives leaving and re-entering the menu; -1 means none
        /// saved.
        /// </summary>
        public static int LastPositionInList = -1;

        /// <summary>
        /// Created in EnterMenu with Render and PreRender; also handed to the prerender queue and
        /// unregistered in OnTrueExit.
        /// </summary>
        public DelegateRenderComponent delRender;

        public ArcadeModeArenaMenu()
        {

        }

        /// <summary>
        /// Opens straight into character select for a given encounter, offering up to the world
        /// snapshots of that boss with the local ones placed in front.
        /// </summary>
        public ArcadeModeArenaMenu(Room.BossEncounters enSelectedEncounter)
        {
            this.enSelectedEncounter = enSelectedEncounter;
            bClientInForcedSelect = true;
            bInCharacterSelect = true;
            List<PlayerView> lxWorldShots = CAS.WorldRogueLikeData.GetSnapshotsOfBoss(enSelectedEncounter);
            // ToList makes a new list, so the inserts and removals below change this menu's list
            // and not the world data's.
            lxSnapShots = lxWorldShots != null ? lxWorldShots.ToList() : new List<PlayerView>();
            // Local snapshots go in front one at a time; each insert drops one trailing entry
            // whenever the count goes past three. Example: world [W1, W2, W3] and local [L1, L2]
            // give [L1, W1, W2] and then [L2, L1, W1].
            List<PlayerView> lxSelfShots = CAS.LocalRogueLikeData.GetSnapshotsOfBoss(enSelectedEncounter);
            if (lxSelfShots != null)
            {
                for (int i = 0; i < lxSelfShots.Count; i++)
                {
                    lxSnapShots.Insert(0, lxSelfShots[i]);
                    if (lxSnapShots.Count > 3)
                        lxSnapShots.RemoveAt(lxSnapShots.Count - 1);
                }
            }
            // A list with entries gets one display per snapshot; an empty one takes the auto-abort
            // branch instead.
            if (lxSnapShots != null && lxSnapShots.Count > 0)
            {
                for (int i = 0; i < lxSnapShots.Count; i++)
                {
                    lxCharacterDisplays.Add(new GlobalData.MainMenu.CharacterDisplay(lxSnapShots[i]));
                }
                // Queues the render component so PreRender draws the new portraits; EnterMenu
                // queues it again when bClientInForcedSelect is set.
                Program.game.xRenderMaster.AddToPrerenderQueue(delRender);
                bInCharacterSelect = true;
            }
            else
            {
                // Nothing to choose: marks the menu to close on the next Interface call and sends
                // the subtype 2 message to the other side.
                bAutoAbort = true;
                OutMessage xMessage = Program.game._Network_CreateMessage();
                xMessage.Write((byte)255);
                xMessage.Write((byte)38);
                xMessage.Write((byte)2);
                Program.game._Network_SendMessage(xMessage, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// Sets up rendering and the fade-in, then rebuilds the unlocked encounter list and
        /// restores the last grid position.
        /// </summary>
        public override void EnterMenu()
        {
            base.EnterMenu();
            // Created here rather than in the constructor, so Render, PreRender and OnTrueExit
            // depend on EnterMenu having run first.
            delRender = new DelegateRenderComponent(Render, PreRender);
            master.xRenderMaster.RegisterGUIRenderComponent(delRender);
            iAppearCounter = 1;

            // Clearing here means a lock-in from a previous visit can't count toward the all-set
            // check.
            dbyxChosenCharacters.Clear();

            bInList = true;
            master.xSoundSystem.PlayInterfaceCue("Menu_Changed");
            // Repeats the queueing for forced select, because the constructor runs before
            // delRender is created here.
            if (bClientInForcedSelect)
                Program.game.xRenderMaster.AddToPrerenderQueue(delRender);

            // Unlock tiers: three encounters always, three more from floor 2, Red Giga if it has
            // world snapshots, two from floor 3, then three more per floor from 4 to 8, for at
            // most 24 entries (8 grid rows).
            int iHighestFloor = CAS.WorldRogueLikeData.iHighestFloor;
            // Append order is the grid order, so a new encounter added in the middle shifts every
            // later index, including a saved LastPositionInList.
            lenBossEncountersAvailable.Add(Room.BossEncounters.WhiteRabbyAndFriends);
            lenBossEncountersAvailable.Add(Room.BossEncounters.BlackFerrets);
            lenBossEncountersAvailable.Add(Room.BossEncounters.PowerFlower);

            if (iHighestFloor >= 2)
            {
                lenBossEncountersAvailable.Add(Room.BossEncounters.Halloweed);
                lenBossEncountersAvailable.Add(Room.BossEncounters.BeeHive);
                lenBossEncountersAvailable.Add(Room.BossEncounters.VilyaSolo);
            }

            //Secret state. Red giga.
            if (CAS.WorldRogueLikeData.GetSnapshotsOfBoss(Room.BossEncounters.RedGigaSlime) != null)
                lenBossEncountersAvailable.Add(Room.BossEncounters.RedGigaSlime);

            if (iHighestFloor >= 3)
            {
                lenBossEncountersAvailable.Add(Room.BossEncounters.VilyaElite);
                lenBossEncountersAvailable.Add(Room.BossEncounters.TerrorWeed);
            }
            if (iHighestFloor >= 4)
            {
                lenBossEncountersAvailable.Add(Room.BossEncounters.PumpKing);
                lenBossEncountersAvailable.Add(Room.BossEncounters.QueenBee);
                lenBossEncountersAvailable.Add(Room.BossEncounters.GiantThornWorm);
            }
            if (iHighestFloor >= 5)
            {
                lenBossEncountersAvailable.Add(Room.BossEncounters.CrystalChallenge);
                lenBossEncountersAvailable.Add(Room.BossEncounters.Phaseman);
                lenBossEncountersAvailable.Add(Room.BossEncounters.Gund4m);
            }
            if (iHighestFloor >= 6)
            {
                lenBossEncountersAvailable.Add(Room.BossEncounters.Marino);
                lenBossEncountersAvailable.Add(Room.BossEncounters.ToyMachine);
                lenBossEncountersAvailable.Add(Room.BossEncounters.FrostlingYeti);
            }
            if (iHighestFloor >= 7)
            {
                lenBossEncountersAvailable.Add(Room.BossEncounters.CursedPriestess);
                lenBossEncountersAvailable.Add(Room.BossEncounters.AncientMimic);
                lenBossEncountersAvailable.Add(Room.BossEncounters.WinterElder);
            }
            if (iHighestFloor >= 8)
            {
                lenBossEncountersAvailable.Add(Room.BossEncounters.SummerAndAutumn);
                lenBossEncountersAvailable.Add(Room.BossEncounters.RegularGigaSlime);
                lenBossEncountersAvailable.Add(Room.BossEncounters.SeasonHydras);
            }

            // A saved position from a previous lock-in takes priority over the current index.
            if (LastPositionInList != -1)
            {
                iListSelection = LastPositionInList;
            }

            // A saved index can point past a shorter list, for example after a change in the
            // highest floor; such an index falls back to the first entry.
            if (iListSelection >= lenBossEncountersAvailable.Count)
                iListSelection = 0;

            // Keeps the selected row inside the two visible rows. Example: index 10 is row 3; with
            // offset 0, 3 > 1, so the offset becomes 2 and rows 2 and 3 show. Index 1 (row 0) with
            // offset 2 sets the offset to 0.
            if ((iListSelection / 3) > (iScrollOffset + 1))
                iScrollOffset = (iListSelection / 3) - 1;
            if ((iListSelection / 3) < iScrollOffset)
                iScrollOffset = (iListSelection / 3);

            // Clients keep the encounter they were given, since the list choice belongs to the
            // host.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                enSelectedEncounter = lenBossEncountersAvailable[iListSelection];
        }

        /// <summary>
        /// Only starts the fade-out; Interface counts it down to -10 and then calls OnTrueExit.
        /// </summary>
        public override void ExitMenu()
        {
            iAppearCounter = -1;
        }

        //Called when system deems this feature completely gone ie complete change.
        public override void OnTrueExit()
        {
            // Unregistering here keeps the GUI renderer from calling Render after the menu is
            // gone.
            base.OnTrueExit();
            delRender.Unregister();
        }

        /// <summary>
        /// Draws the frame background and then the active state, scaling every alpha by the fade
        /// value worked out first.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            //Handle appearing
            if (iAppearCounter > 0)
            {
                // Fade-in: counter 5 gives alpha 0.5 and scale 0.8 + 0.2 * 0.5 = 0.9.
                delRender.fAlpha = iAppearCounter / 10f;
                delRender.fScale = 0.8f + 0.2f * delRender.fAlpha;
            }
            else if (iAppearCounter < 0)
            {
                // Fade-out: counter -3 gives alpha 1 - 0.3 = 0.7 and scale 0.94.
                delRender.fAlpha = 1 - (-iAppearCounter / 10f);
                delRender.fScale = 0.8f + 0.2f * delRender.fAlpha;
            }
            else
            {
                delRender.fAlpha = 1f;
                delRender.fScale = 1f;
            }

            // Background panel; its scale follows the same 0.8 to 1.0 range from the alpha as
            // fScale.
            spriteBatch.Draw(ChallengeMenu.txContent, new Vector2(253 + 66, 160), null, Color.White * delRender.fAlpha, 0, Utility.PointToVector2(ChallengeMenu.txContent), 0.8f + 0.2f * delRender.fAlpha, SpriteEffects.None, 0);

            // Character select: one card per snapshot with portrait, level, weapon and top spell,
            // then the boss icon and name, and a waiting box while locked in.
            if (bInCharacterSelect)
            {
                Color cTintUnselected = (Color.Gray);
                // After lock-in the unselected cards go darker than the normal gray, so the locked
                // choice stands out.
                if (iLockInCounter > 0)
                    cTintUnselected = new Color(60, 60, 60);
                // Cards sit 60 pixels apart from x 227; three cards reach x 347.
                for (int j = 0; j < lxCharacterDisplays.Count; j++)
                {
                    Vector2 v2Pos = new Vector2(227 + (60 * j), 79 + 36);
                    Color cToUse = j == iSelectedCharacter ? Color.White : cTintUnselected;
                    spriteBatch.Draw(txCharacterSelect, v2Pos, null, cToUse * delRender.fAlpha, 0f, Vector2.Zero, delRender.fScale, SpriteEffects.None, 0f);

                    // The portrait is the render target PreRender filled; its origin of 75,75
                    // centres it on the card.
                    spriteBatch.Draw(lxCharacterDisplays[j].rt2dPreRender, v2Pos + new Vector2(30f, 48f), null, cToUse * delRender.fAlpha,
                        0f, new Vector2(75f, 75f), delRender.fScale, SpriteEffects.None, 0f);

                    // Uses lxSnapShots[j] beside lxCharacterDisplays[j], so both lists must hold
                    // the same count in the same order.
                    String s = lxSnapShots[j].xViewStats.iLevel + "";
                    Program.game._RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, s, v2Pos + new Vector2(31f, 58f),
                        Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString(s) / 2f), 1f, (j == iSelectedCharacter ? new Color(255, 219, 171) : Color.Gray) * delRender.fAlpha, Color.Black * 0.4f * delRender.fAlpha, false);

                    // Snapshots with no buffer weapon get no weapon icon.
                    if (lxSnapShots[j].xEquipment.xBufferWeapon != null)
                    {
                        ItemDescription xWeaponDesc = ItemCodex.GetItemDescription(lxSnapShots[j].xEquipment.xBufferWeapon.enItemType);
                        spriteBatch.Draw(xWeaponDesc.txDisplayImage, v2Pos + new Vector2(16f, 80f), null, cToUse * delRender.fAlpha, 0f, Utility.PointToVector2(xWeaponDesc.txDisplayImage), delRender.fScale, SpriteEffects.None, 0f);
                    }

                    // Picks the highest-level skill that is neither a talent nor hidden; the
                    // strict greater-than keeps the first one met on ties and skips level 0,
                    // leaving NULL when none qualify.
                    SpellCodex.SpellTypes enSpell = SpellCodex.SpellTypes.NULL;
                    int iHighestSkillLevel = 0;
                    foreach (KeyValuePair<SpellCodex.SpellTypes, byte> kvSkill in lxSnapShots[j].xViewStats._denbySkills)
                    {
                        if (!SpellCodex.IsTalent(kvSkill.Key) && !SpellCodex.IsHidden(kvSkill.Key) && kvSkill.Value > iHighestSkillLevel)
                        {
                            enSpell = kvSkill.Key;
                            iHighestSkillLevel = kvSkill.Value;
                        }
                    }
                    // NULL means no qualifying skill, so no icon is drawn.
                    if (enSpell != SpellCodex.SpellTypes.NULL)
                    {
                        SpellDescription xDesc = SpellCodex.GetSpellDescription(enSpell);
                        spriteBatch.Draw(xDesc.txSmallIcon, v2Pos + new Vector2(34f, 68f), null, cToUse * delRender.fAlpha, 0f, Vector2.Zero, delRender.fScale, SpriteEffects.None, 0f);
                    }
                }

                // Boss icon and full name come from the enemy type that GetTypeFromBossEncounter
                // maps the encounter to.
                EnemyCodex.EnemyTypes enEnemyType = GetTypeFromBossEncounter(enSelectedEncounter);
                Texture2D txBossDisplayIcon = EnemyCodex.GetEnemyDisplayIcon(enEnemyType, CAS.RegionContent);
                EnemyDescription xDescription = EnemyCodex.GetEnemyDescription(enEnemyType);
                Vector2 v2Editor = new Vector2(247, 235);
                spriteBatch.Draw(InGameMenu.txJournal_Enemy_IconBackground, v2Editor, null, Color.White * delRender.fAlpha, 0f, Utility.PointToVector2(InGameMenu.txJournal_Enemy_IconBackground),
                    delRender.fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(txBossDisplayIcon, v2Editor, null, Color.White * delRender.fAlpha, 0f, Utility.PointToVector2(txBossDisplayIcon), delRender.fScale, SpriteEffects.None, 0f);
                SpriteFont fnBossName = CAS.GetAppropriateFont("Enemies", xDescription.sNameLibraryHandle, FontManager.FontType.Bold8Spacing1);
                Program.game._RenderMaster_RenderTextWithOutline(fnBossName, xDescription.sFullName, v2Editor + new Vector2(29, 0),
                    Utility.Vector2_ToInts(new Vector2(0f, fnBossName.MeasureString(xDescription.sFullName).Y / 2f)), 1f,
                    Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * 0.35f, false);
                // Shown only while locked in and waiting; iWaitingForOthers stays above zero until
                // a cancel resets it.
                if (iLockInCounter > 0 && iWaitingForOthers > 0)
                {
                    //Render box.
                    String sString = CAS.GetLibraryText("Menus", "ArcadeMode_Arena_WaitingForOthers");
                    SpriteFont fnFont = CAS.GetAppropriateFont("Menus", "ArcadeMode_Arena_WaitingForOthers", FontManager.FontType.Reg7);
                    sString = Utility.String_CutToSize(sString, 140, fnFont);
                    Vector2 v2OutsideDimensions = fnFont.MeasureString(sString);
                    // Box centred on x 320 and y 163 with 15 pixels of padding at each side and 10
                    // above; the text is drawn twice, a faint black copy one pixel down and right
                    // as a shadow.
                    Rectangle rtBox = new Rectangle(320 - (int)(v2OutsideDimensions.X / 2f) - 15, (int)(163 - v2OutsideDimensions.Y / 2f) - 10, (int)v2OutsideDimensions.X + 30, (int)v2OutsideDimensions.Y + 20);
                    GUI.RenderBoxTypeD(spriteBatch, 1f, rtBox);
                    spriteBatch.DrawString(fnFont, sString, new Vector2(rtBox.X + 15 + 1, rtBox.Y + 12 + 1), Color.Black * 0.3f * 1f);
                    spriteBatch.DrawString(fnFont, sString, new Vector2(rtBox.X + 15, rtBox.Y + 12), Color.White * 1f);
                }
            }
            else if (bInList)
            {
                // Grid mode: draws at most two rows of three boxes starting at the first visible
                // row.
                int iRendered = 0;
                // Starts at the first index of row iScrollOffset; iRendered caps the loop at 6
                // boxes.
                for (int j = iScrollOffset * 3; j < lenBossEncountersAvailable.Count && iRendered < 6; j++)
                {
                    iRendered++;
                    Texture2D txBoxBKG = j == iListSelection ? txSelectionBKG_Selected : txSelectionBKG_NotSelected;
                    // Columns are 57 pixels apart and rows 47; index 7 with offset 1 sits in
                    // column 1 and on-screen row 1, at (287, 166).
                    Vector2 v2Editor = new Vector2(230 + (j % 3) * 57, 119 + ((j / 3) - iScrollOffset) * 47);
                    // A warning dims the whole grid, the selected box included.
                    Color cShade = j == iListSelection && !bInClientWarning && !bInProximityWarning ? Color.White : Color.Gray;
                    spriteBatch.Draw(txBoxBKG, v2Editor, null, cShade * delRender.fAlpha, 0f, Vector2.Zero, delRender.fScale, SpriteEffects.None, 0f);
                    EnemyCodex.EnemyTypes enEnemyType = GetTypeFromBossEncounter(lenBossEncountersAvailable[j]);
                    Texture2D txBossDisplayIcon = EnemyCodex.GetEnemyDisplayIcon(enEnemyType, CAS.RegionContent);
                    EnemyDescription xDescription = EnemyCodex.GetEnemyDescription(enEnemyType);
                    Vector2 v2IconEditor = v2Editor + new Vector2(28, 20);

                    // An encounter with no world snapshots counts as undiscovered: its icon is
                    // drawn desaturated and its name hidden.
                    bool bUndiscovered = CAS.WorldRogueLikeData.GetSnapshotsOfBoss(lenBossEncountersAvailable[j]) == null;

                    // The effect can only change between batches, so the batch is ended and
                    // restarted with the Desaturate effect at full strength.
                    if (bUndiscovered)
                    {
                        spriteBatch.End();
                        // Desaturation 1 is the largest value set here, applied before Begin picks
                        // up the effect.
                        Program.GetTheGame().dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(1);
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["Desaturate"].xEffect);
                    }
                    spriteBatch.Draw(InGameMenu.txJournal_Enemy_IconBackground, v2IconEditor, null, cShade * delRender.fAlpha, 0f, Utility.PointToVector2(InGameMenu.txJournal_Enemy_IconBackground),
                        delRender.fScale, SpriteEffects.None, 0f);
                    spriteBatch.Draw(txBossDisplayIcon, v2IconEditor, null, cShade * delRender.fAlpha, 0f, Utility.PointToVector2(txBossDisplayIcon), delRender.fScale, SpriteEffects.None, 0f);
                    if (j == iListSelection)
                    {
                        Vector2 v2SelectedEditor = new Vector2(247, 235);
                        spriteBatch.Draw(InGameMenu.txJournal_Enemy_IconBackground, v2SelectedEditor, null, cShade * delRender.fAlpha, 0f, Utility.PointToVector2(InGameMenu.txJournal_Enemy_IconBackground),
                            delRender.fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(txBossDisplayIcon, v2SelectedEditor, null, cShade * delRender.fAlpha, 0f, Utility.PointToVector2(txBossDisplayIcon), delRender.fScale, SpriteEffects.None, 0f);


                        SpriteFont fnBossName = CAS.GetAppropriateFont("Enemies", xDescription.sNameLibraryHandle, FontManager.FontType.Bold8Spacing1);
                        // Undiscovered bosses show a placeholder, measured with the real name's
                        // height so the text sits at the same vertical spot.
                        if (!bUndiscovered)
                        {
                            Program.game._RenderMaster_RenderTextWithOutline(fnBossName, xDescription.sFullName, v2SelectedEditor + new Vector2(29, 0),
                                Utility.Vector2_ToInts(new Vector2(0f, fnBossName.MeasureString(xDescription.sFullName).Y / 2f)), 1f,
                                Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * 0.35f, false);
                        }
                        else
                        {
                            Program.game._RenderMaster_RenderTextWithOutline(fnBossName, "?????", v2SelectedEditor + new Vector2(29, 0),
                                Utility.Vector2_ToInts(new Vector2(0f, fnBossName.MeasureString(xDescription.sFullName).Y / 2f)), 1f,
                                Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * 0.35f, false);
                        }
                    }

                    // Restarts the batch without the effect so later boxes draw normally;
                    // discovered bosses instead get a grade badge.
                    if (bUndiscovered)
                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                    }
                    else
                    {
                        // A badge needs both a time grade and a damage grade; if either is None,
                        // nothing is drawn.
                        GameSessionData.ArcadeGrade xTime = CAS.LocalRogueLikeData.GetBestTimeGradeOnArenaBoss(lenBossEncountersAvailable[j]);
                        GameSessionData.ArcadeGrade xDamage = CAS.LocalRogueLikeData.GetBestDamageGradeOnArenaBoss(lenBossEncountersAvailable[j]);
                        if (xTime != GameSessionData.ArcadeGrade.None && xDamage != GameSessionData.ArcadeGrade.None)
                        {
                            // Averages the two grades' numeric values with integer division, so an
                            // odd total rounds down to the lower grade.
                            int iAddUp = (byte)xTime + (byte)xDamage;
                            GameSessionData.ArcadeGrade enGrade = ((GameSessionData.ArcadeGrade)(byte)(iAddUp / 2));
                            // Badge defaults to S; grades at or below C use C, and B, A and S pick
                            // their own textures.
                            Texture2D txRank = RogueLikeUniqueResources.txRogueLike_ScoreMini_RankS;
                            if (enGrade <= GameSessionData.ArcadeGrade.C)
                                txRank = RogueLikeUniqueResources.txRogueLike_ScoreMini_RankC;
                            if (enGrade == GameSessionData.ArcadeGrade.B)
                                txRank = RogueLikeUniqueResources.txRogueLike_ScoreMini_RankB;
                            if (enGrade == GameSessionData.ArcadeGrade.A)
                                txRank = RogueLikeUniqueResources.txRogueLike_ScoreMini_RankA;
                            if (enGrade == GameSessionData.ArcadeGrade.S)
                                txRank = RogueLikeUniqueResources.txRogueLike_ScoreMini_RankS;
                            // Only the 10 by 11 corner of the texture is drawn, placed at the
                            // box's lower right.
                            spriteBatch.Draw(txRank, v2Editor + new Vector2(44, 27), new Rectangle(0, 0, 10, 11), cShade * delRender.fAlpha, 0, Vector2.Zero, delRender.fScale, SpriteEffects.None, 0);
                        }
                    }
                }
                // Scrollbar with two visible rows at the current offset, given Count / 3 + 1 as
                // the row count.
                Program.game._InGameMenu_RenderGenericScrollbar(new Vector2(253 + 148, 114), 1f, Color.White, delRender.fAlpha, 97, (lenBossEncountersAvailable.Count / 3) + 1, 2, iScrollOffset);
                // The client warning is drawn on top of the grid; its text is wrapped to 180
                // pixels.
                if (bInClientWarning)
                {
                    //Render box.
                    String sString = CAS.GetLibraryText("Menus", "ArcadeMode_Arena_ClientsCantChoose");
                    SpriteFont fnFont = CAS.GetAppropriateFont("Menus", "ArcadeMode_Arena_ClientsCantChoose", FontManager.FontType.Reg7);
                    sString = Utility.String_CutToSize(sString, 180, fnFont);
                    Vector2 v2OutsideDimensions = fnFont.MeasureString(sString);
                    Rectangle rtBox = new Rectangle(320 - (int)(v2OutsideDimensions.X / 2f) - 15, (int)(163 - v2OutsideDimensions.Y / 2f), (int)v2OutsideDimensions.X + 30, (int)v2OutsideDimensions.Y + 20);
                    GUI.RenderBoxTypeD(spriteBatch, 1f, rtBox);
                    spriteBatch.Draw(GUI.txWarningNotice, new Vector2(rtBox.X + rtBox.Width / 2, rtBox.Top - 4), null, Color.White * 1f, 0f, Utility.PointToVector2(GUI.txWarningNotice), 1f, SpriteEffects.None, 0);
                    spriteBatch.DrawString(fnFont, sString, new Vector2(rtBox.X + 15 + 1, rtBox.Y + 12 + 1), Color.Black * 0.3f * 1f);
                    spriteBatch.DrawString(fnFont, sString, new Vector2(rtBox.X + 15, rtBox.Y + 12), Color.White * 1f);
                }
                // Same box layout as the client warning, with a different library text.
                if (bInProximityWarning)
                {
                    //Render box.
                    String sString = CAS.GetLibraryText("Menus", "ArcadeMode_Arena_GatherFriends");
                    SpriteFont fnFont = CAS.GetAppropriateFont("Menus", "ArcadeMode_Arena_GatherFriends", FontManager.FontType.Reg7);
                    sString = Utility.String_CutToSize(sString, 180, fnFont);
                    Vector2 v2OutsideDimensions = fnFont.MeasureString(sString);
                    Rectangle rtBox = new Rectangle(320 - (int)(v2OutsideDimensions.X / 2f) - 15, (int)(163 - v2OutsideDimensions.Y / 2f), (int)v2OutsideDimensions.X + 30, (int)v2OutsideDimensions.Y + 20);
                    GUI.RenderBoxTypeD(spriteBatch, 1f, rtBox);
                    spriteBatch.Draw(GUI.txWarningNotice, new Vector2(rtBox.X + rtBox.Width / 2, rtBox.Top - 4), null, Color.White * 1f, 0f, Utility.PointToVector2(GUI.txWarningNotice), 1f, SpriteEffects.None, 0);
                    spriteBatch.DrawString(fnFont, sString, new Vector2(rtBox.X + 15 + 1, rtBox.Y + 12 + 1), Color.Black * 0.3f * 1f);
                    spriteBatch.DrawString(fnFont, sString, new Vector2(rtBox.X + 15, rtBox.Y + 12), Color.White * 1f);
                }
            }
            else
            {
                //draw dasboard
                if (iSelectedCategory == 0)
                {
                    // Tile 0 at x 274 and tile 1 at x 364; the selected one is drawn white with
                    // the select frame, the other gray.
                    spriteBatch.Draw(txCategoryBossPractice, new Vector2(274, 165f), null, Color.White * delRender.fAlpha, 0, Utility.PointToVector2(ChallengeMenu.txCategoryChallenges), delRender.fScale, SpriteEffects.None, 0);
                    spriteBatch.Draw(ChallengeMenu.txCategorySelectFrame, new Vector2(274, 165f), null, Color.White * delRender.fAlpha, 0, Utility.PointToVector2(ChallengeMenu.txCategorySelectFrame), delRender.fScale, SpriteEffects.None, 0);
                }
                else
                    spriteBatch.Draw(txCategoryBossPractice, new Vector2(274, 165f), null, Color.Gray * delRender.fAlpha, 0, Utility.PointToVector2(ChallengeMenu.txCategoryChallenges), delRender.fScale, SpriteEffects.None, 0);
                // Tile 1 has no handler in Interface, so selecting it and pressing Action does
                // nothing.
                if (iSelectedCategory == 1)
                {
                    spriteBatch.Draw(ChallengeMenu.txCategoryBosses, new Vector2(364, 165f), null, Color.White * delRender.fAlpha, 0, Utility.PointToVector2(ChallengeMenu.txCategoryBosses), delRender.fScale, SpriteEffects.None, 0);
                    spriteBatch.Draw(ChallengeMenu.txCategorySelectFrame, new Vector2(364, 165f), null, Color.White * delRender.fAlpha, 0, Utility.PointToVector2(ChallengeMenu.txCategorySelectFrame), delRender.fScale, SpriteEffects.None, 0);
                }
                else
                    spriteBatch.Draw(ChallengeMenu.txCategoryBosses, new Vector2(364, 165f), null, Color.Gray * delRender.fAlpha, 0, Utility.PointToVector2(ChallengeMenu.txCategoryBosses), delRender.fScale, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Maps an encounter to the enemy type whose icon and description stand for it in this
        /// menu; each of the 24 encounters EnterMenu can add has a branch.
        /// </summary>
        public static EnemyCodex.EnemyTypes GetTypeFromBossEncounter(Room.BossEncounters enBoss)
        {
            // Any encounter not matched below keeps this fallback type.
            EnemyCodex.EnemyTypes enEnemyType = EnemyCodex.EnemyTypes.BlueSlime;

            // Several encounters map to display-only or codex-entry types rather than to a
            // fighting enemy.
            if (enBoss == Room.BossEncounters.AncientMimic)
                enEnemyType = EnemyCodex.EnemyTypes.TimeTemple_MimicStage1;
            else if (enBoss == Room.BossEncounters.CursedPriestess)
                enEnemyType = EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss;
            else if (enBoss == Room.BossEncounters.GiantThornWorm)
                enEnemyType = EnemyCodex.EnemyTypes.TimeTemple_GiantWorm;
            else if (enBoss == Room.BossEncounters.BeeHive)
                enEnemyType = EnemyCodex.EnemyTypes.BeeHive;
            else if (enBoss == Room.BossEncounters.BlackFerrets)
                enEnemyType = EnemyCodex.EnemyTypes.BlackFerrets02_DisplayOnly;
            else if (enBoss == Room.BossEncounters.CrystalChallenge)
                enEnemyType = EnemyCodex.EnemyTypes.FlyingTempleChallengeCrystal;
            else if (enBoss == Room.BossEncounters.FrostlingYeti)
                enEnemyType = EnemyCodex.EnemyTypes.SmashieBashie_DisplayOnly;
            else if (enBoss == Room.BossEncounters.Gund4m)
                enEnemyType = EnemyCodex.EnemyTypes.GundamMain;
            else if (enBoss == Room.BossEncounters.Halloweed)
                enEnemyType = EnemyCodex.EnemyTypes.Halloweed;
            else if (enBoss == Room.BossEncounters.Marino)
                enEnemyType = EnemyCodex.EnemyTypes.Marino;
            else if (enBoss == Room.BossEncounters.Phaseman)
                enEnemyType = EnemyCodex.EnemyTypes.PhaseMan;
            else if (enBoss == Room.BossEncounters.PowerFlower)
                enEnemyType = EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge;
            else if (enBoss == Room.BossEncounters.PumpKing)
                enEnemyType = EnemyCodex.EnemyTypes.Pumpking;
            else if (enBoss == Room.BossEncounters.QueenBee)
                enEnemyType = EnemyCodex.EnemyTypes.QueenBee;
            else if (enBoss == Room.BossEncounters.RedGigaSlime)
                enEnemyType = EnemyCodex.EnemyTypes.RedPapaSlime;
            else if (enBoss == Room.BossEncounters.RegularGigaSlime)
                enEnemyType = EnemyCodex.EnemyTypes.PapaSlime;
            else if (enBoss == Room.BossEncounters.SeasonHydras)
                enEnemyType = EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry;
            else if (enBoss == Room.BossEncounters.SummerAndAutumn)
                enEnemyType = EnemyCodex.EnemyTypes.AutumnFae;
            else if (enBoss == Room.BossEncounters.TerrorWeed)
                enEnemyType = EnemyCodex.EnemyTypes.TerrorWeed;
            else if (enBoss == Room.BossEncounters.ToyMachine)
                enEnemyType = EnemyCodex.EnemyTypes.EnragedToyMachine;
            else if (enBoss == Room.BossEncounters.WhiteRabbyAndFriends)
                enEnemyType = EnemyCodex.EnemyTypes.TheZoo_DisplayOnly;
            else if (enBoss == Room.BossEncounters.VilyaElite)
                enEnemyType = EnemyCodex.EnemyTypes.BlackFerrets01_DisplayOnly;
            else if (enBoss == Room.BossEncounters.VilyaSolo)
                enEnemyType = EnemyCodex.EnemyTypes.Vilya;
            else if (enBoss == Room.BossEncounters.WinterElder)
                enEnemyType = EnemyCodex.EnemyTypes.WinterFae;

            return enEnemyType;
        }

        /// <summary>
        /// Draws every portrait into its render target and then removes itself from the queue, so
        /// it runs once for each AddToPrerenderQueue.
        /// </summary>
        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            //Prerender all the people!
            foreach (var v in lxCharacterDisplays)
            {
                Program.game._RenderMaster_PrerenderDisplayView(v);
            }

            // A later call to AddToPrerenderQueue, after a new display list is built, draws the
            // new portraits.
            Program.game.xRenderMaster.RemoveFromPrerenderQueue(delRender);
        }

        /// <summary>
        /// Sends the subtype 2 message; the server calls it when leaving character select, and the
        /// encounter constructor sends the same three bytes when it aborts.
        /// </summary>
        public void ClientCancel()
        {
            OutMessage xMessage = Program.game._Network_CreateMessage();
            xMessage.Write((byte)255);
            xMessage.Write((byte)38);
            xMessage.Write((byte)2);
            Program.game._Network_SendMessage(xMessage, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Per-tick input: abort, fade, waiting phase, menu exit, warnings, then the active state,
        /// each returning early so only one acts per call.
        /// </summary>
        public override void Interface(LocalInputHelper xInputMenu)
        {
            // No snapshots were available for the forced encounter, so the menu closes without
            // taking input.
            if (bAutoAbort)
            {
                ExitMenu();
                return;
            }

            //Handle appearing
            if (iAppearCounter > 0)
            {
                // Input stays live during the fade-in; the counter reaches 0 after nine
                // increments.
                iAppearCounter++;
                if (iAppearCounter == 10)
                    iAppearCounter = 0;
            }
            else if (iAppearCounter < 0)
            {
                // All input is blocked during the fade-out, and at -10 the menu is torn down.
                iAppearCounter--;
                if (iAppearCounter == -10)
                {
                    iAppearCounter = 0;
                    OnTrueExit();
                }
                return;
            }

            // Waiting phase: allows a cancel and then checks whether every player has a recorded
            // choice.
            if (iWaitingForOthers > 0)
            {
                // Keeps counting while locked in; the count is only compared with zero.
                if (iLockInCounter > 0)
                    iLockInCounter++;

                // Either button cancels the lock-in unless in forced select, where both are
                // ignored.
                if (xInputMenu.MenuBack.bPressed || xInputMenu.MenuButton.bPressed)
                {
                    // Cancel resets the waiting state and choices, frees the portrait render
                    // targets and returns to the grid, since bInList is still set.
                    if (!bClientInForcedSelect)
                    {
                        //Cancel
                        dbybMultiplayerConfirmation.Clear();
                        dbyxChosenCharacters.Clear();
                        iWaitingForOthers = 0;
                        iLockInCounter = 0;
                        master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");

                        foreach (GlobalData.MainMenu.CharacterDisplay xDisplay in lxCharacterDisplays)
                        {
                            // The render targets are GPU resources owned by the displays, so they
                            // are disposed before the list is cleared.
                            xDisplay.rt2dPreRender.Dispose();
                        }
                        lxCharacterDisplays.Clear();
                        // The server tells the other side the choice was cancelled.
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            ClientCancel();

                        iLockInCounter = 0;
                        bInCharacterSelect = false;
                        return;
                    }
                }

                // All set means every entry of dixPlayers has a choice keyed by its
                // byPlayerNumberOnServer; a single missing player keeps the phase waiting.
                bool bAllSet = true;
                foreach (PlayerView i in Program.game.dixPlayers.Values)
                {
                    if (!dbyxChosenCharacters.ContainsKey(i.xEntity.byPlayerNumberOnServer))
                        bAllSet = false;
                }

                if (bAllSet)
                {
                    // State 1 starts at once for one player; with more players it sends everyone's
                    // choices and moves to state 2, which starts the challenge on the next call.
                    if (iWaitingForOthers == 1)
                    {
                        // NumberOfPlayers 1 skips the network entirely.
                        if (CAS.NumberOfPlayers == 1)
                        {
                            StartChallenge(enSelectedEncounter, dbyxChosenCharacters);
                        }
                        else
                        {

                            // Set before sending so the next call takes the state 2 branch instead
                            // of sending again.
                            iWaitingForOthers = 2;
                            OutMessage xMessage = Program.game._Network_CreateMessage();
                            xMessage.Write((byte)255);
                            xMessage.Write((byte)38);
                            xMessage.Write((byte)0);
                            // Payload after the subtype: encounter as UInt16, choice count as a
                            // byte, then per player its number byte followed by the written
                            // snapshot.
                            xMessage.Write((UInt16)enSelectedEncounter);
                            // Count is cast to a byte, matching the one-byte player keys.
                            xMessage.Write((byte)dbyxChosenCharacters.Count);
                            foreach (var v in dbyxChosenCharacters)
                            {
                                xMessage.Write(v.Key);
                                GameSessionData.RogueLikeSession.ArcadeModeRunSnapshot.FloorSnapshot.WritePlayerSnapshot(v.Value, xMessage);
                            }
                            Program.game._Network_SendMessage(xMessage, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                    else if (iWaitingForOthers == 2)
                    {
                        // Checks every player again before starting; bAllSet already held to reach
                        // this branch.
                        foreach (PlayerView i in Program.game.dixPlayers.Values)
                        {
                            if (!dbyxChosenCharacters.ContainsKey(i.xEntity.byPlayerNumberOnServer))
                                bAllSet = false;
                        }
                        if (bAllSet)
                        {
                            StartChallenge(enSelectedEncounter, dbyxChosenCharacters);
                            // State 3 keeps the waiting branch from calling StartChallenge again
                            // on later calls.
                            iWaitingForOthers = 3;
                        }
                    }
                }
                // While waiting, no other input is handled.
                return;
            }

            // MenuButton leaves the whole menu from any state except forced select.
            if (xInputMenu.MenuButton.bPressed && !bClientInForcedSelect)
            {
                // If character select was open, the server first tells the other side it was
                // cancelled.
                if (bInCharacterSelect && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    ClientCancel();

                bInClientWarning = false;
                bInProximityWarning = false;
                ExitMenu();
                master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                // This path checks each render target for null before disposing it, unlike the
                // cancel paths.
                foreach (GlobalData.MainMenu.CharacterDisplay xDisplay in lxCharacterDisplays)
                {
                    if (xDisplay.rt2dPreRender != null)
                        xDisplay.rt2dPreRender.Dispose();
                }
                lxCharacterDisplays.Clear();
                return;
            }

            // A warning is modal: only Action or MenuBack acts, and it just closes the warning.
            if (bInClientWarning)
            {
                if (xInputMenu.Action.bPressed || xInputMenu.MenuBack.bPressed)
                {
                    bInClientWarning = false;
                    master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
                return;
            }

            if (bInProximityWarning)
            {
                if (xInputMenu.Action.bPressed || xInputMenu.MenuBack.bPressed)
                {
                    bInProximityWarning = false;
                    master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
                return;
            }

            // Character select: Left and Right wrap over the cards, Action locks in, MenuBack
            // returns to the grid.
            if (bInCharacterSelect)
            {
                //move this shit
                if (xInputMenu.Right.bPressed)
                {
                    // Wraps forward: with three cards, index 2 goes to 0; Left from 0 goes to 2.
                    iSelectedCharacter++;
                    master.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    if (iSelectedCharacter >= lxCharacterDisplays.Count)
                        iSelectedCharacter = 0;
                }
                else if (xInputMenu.Left.bPressed)
                {
                    iSelectedCharacter--;
                    master.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    if (iSelectedCharacter < 0)
                        iSelectedCharacter = lxCharacterDisplays.Count - 1;
                }

                // Lock-in; the next call enters the waiting phase, because iWaitingForOthers
                // becomes 1 on both branches.
                if (xInputMenu.Action.bPressed)
                {
                    iLockInCounter = 1;
                    // The server gets no equip cue here; other roles play it.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server)
                        Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                    //Send network request.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // The host records its own choice directly; Dictionary.Add would throw on
                        // a second add for the same player, which the waiting phase's early return
                        // and the clears on cancel prevent.
                        PlayerView xViewToAdd = lxSnapShots[iSelectedCharacter];
                        dbyxChosenCharacters.Add(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer, xViewToAdd);
                        // The waiting phase now decides when StartChallenge runs.
                        iWaitingForOthers = 1;
                        // Saving the grid position at lock-in is what lets EnterMenu reopen at the
                        // same boss next time.
                        LastPositionInList = iListSelection;
                    }
                    else
                    {
                        // A client sends its pick as subtype 0 holding only the snapshot, with no
                        // encounter or player number.
                        PlayerView xSelectedPlayer = lxSnapShots[iSelectedCharacter];
                        iWaitingForOthers = 1;
                        OutMessage xMessage = Program.game._Network_CreateMessage();
                        xMessage.Write((byte)255);
                        xMessage.Write((byte)38);
                        xMessage.Write((byte)0);
                        GameSessionData.RogueLikeSession.ArcadeModeRunSnapshot.FloorSnapshot.WritePlayerSnapshot(xSelectedPlayer, xMessage);
                        Program.game._Network_SendMessage(xMessage, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                    }
                }

                // MenuBack cancels character select with the same resets as the waiting-phase
                // cancel, except that the lock-in counter is not reset here.
                if (xInputMenu.MenuBack.bPressed && !bClientInForcedSelect)
                {
                    dbybMultiplayerConfirmation.Clear();
                    dbyxChosenCharacters.Clear();
                    iWaitingForOthers = 0;
                    master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    foreach (GlobalData.MainMenu.CharacterDisplay xDisplay in lxCharacterDisplays)
                    {
                        xDisplay.rt2dPreRender.Dispose();
                    }
                    lxCharacterDisplays.Clear();
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            ClientCancel();
                    // bInList is still true, so the grid shows again.
                    bInCharacterSelect = false;
                    return;
                }
            }
            else if (bInList)
            {
                // Grid navigation on three columns; bSelect marks that the index moved so the
                // encounter, scroll and card index get updated once.
                bool bSelect = false;
                if (xInputMenu.Up.bPressed)
                {
                    // Up from the top row wraps to the same column of the last row, or to its last
                    // entry if that row is shorter.
                    iListSelection -= 3;
                    if (iListSelection < 0)
                    {
                        // Example with 8 entries (last row 6 and 7): index 2 minus 3 is -1;
                        // iCurrent is 2, clamped to iLast 1, giving 2 * 3 + 1 = 7.
                        int iLast = (lenBossEncountersAvailable.Count - 1) % 3;
                        int iCurrent = iListSelection + 3;
                        if (iCurrent > iLast) iCurrent = iLast;
                        iListSelection = ((lenBossEncountersAvailable.Count - 1)/3)*3 + iCurrent;
                    }
                    bSelect = true;
                }
                else if (xInputMenu.Down.bPressed)
                {
                    // Down past the end wraps to the top row in the same column if the last row
                    // has that column, else goes to the last entry.
                    iListSelection += 3;
                    if (iListSelection >= lenBossEncountersAvailable.Count)
                    {
                        // Example with 8 entries: index 6 plus 3 is 9, and column 0 exists in the
                        // last row, so 0; index 5 plus 3 is 8, column 2 doesn't, so 7.
                        if (((lenBossEncountersAvailable.Count - 1) % 3) >= iListSelection % 3)
                        {
                            iListSelection = iListSelection % 3;
                        }
                        else
                        {
                            // A partial last row with the column missing lands on its final entry
                            // instead.
                            iListSelection = lenBossEncountersAvailable.Count - 1 ;
                        }
                    }
                    bSelect = true;
                }
                // Right wraps within the row: past the end goes to the first entry of the last
                // row, and crossing into a new row goes back three.
                if (xInputMenu.Right.bPressed)
                {
                    iListSelection++;
                    if (iListSelection >= lenBossEncountersAvailable.Count)
                    {
                        // Example with 8 entries: index 7 plus 1 is 8, so it goes to 6, the first
                        // entry of row 2.
                        iListSelection = ((lenBossEncountersAvailable.Count - 1) / 3) * 3;
                    }
                    else if(iListSelection % 3 == 0)
                    {
                        // Example: index 2 plus 1 is 3, column 0, so back to 0.
                        iListSelection -= 3;
                    }
                    bSelect = true;
                }
                else if (xInputMenu.Left.bPressed)
                {
                    // Left wraps to the end of the same row, clamped to the last entry in a short
                    // row.
                    iListSelection--;
                    // In C# -1 % 3 is -1, not 2, so the negative check is what catches index 0.
                    // Example with 8 entries: index 6 minus 1 is 5 (column 2), plus 3 is 8,
                    // clamped to 7.
                    if (iListSelection % 3 == 3-1 || iListSelection < 0)
                    {
                        iListSelection +=3;
                        if(iListSelection >= lenBossEncountersAvailable.Count)
                            iListSelection = lenBossEncountersAvailable.Count - 1;
                   }
                    
                    bSelect = true;
                }
                // Up or Down and Right or Left can both move in one call; the follow-up runs once
                // afterwards.
                if (bSelect)
                {
                    master.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    // The list index is the source of enSelectedEncounter while in the grid.
                    enSelectedEncounter = lenBossEncountersAvailable[iListSelection];

                // Same scroll rule as EnterMenu, keeping the selected row on screen.
                if ((iListSelection / 3) > (iScrollOffset + 1))
                    iScrollOffset = (iListSelection / 3) - 1;
                if ((iListSelection / 3) < iScrollOffset)
                    iScrollOffset = (iListSelection / 3);

                    // A new boss has its own snapshot list, so the card index starts again at 0.
                    iSelectedCharacter = 0;
                }

                // MenuBack from the grid leaves the menu and forgets the saved position.
                if (xInputMenu.MenuBack.bPressed)
                {
                    master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    LastPositionInList = -1;
                    ExitMenu();
                }

                // Action on a boss: clients get a warning; hosts need every player inside the
                // area, then load snapshots and open character select.
                if (xInputMenu.Action.bPressed)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Each player's position must fall inside this fixed rectangle; one player
                        // outside it shows the proximity warning instead.
                        bool bOk = true;
                        foreach (PlayerView xView in Program.game.dixPlayers.Values)
                        {
                            if (!new Rectangle(5000, 5000, 640, 360).Contains(Utility.Vector2ToPoint(xView.xEntity.xTransform.v2Pos)))
                                bOk = false;
                        }
                        if (!bOk)
                        {
                            bInProximityWarning = true;
                            master.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            return;
                        }
                        //Access world snapshot info and put up on screen.
                        lxCharacterDisplays.Clear();
                        // Replaces the snapshot list with the world snapshots for this boss; when
                        // there are none, character select stays closed.
                        lxSnapShots = CAS.WorldRogueLikeData.GetSnapshotsOfBoss(enSelectedEncounter);
                        if (lxSnapShots != null && lxSnapShots.Count > 0)
                        {
                            for (int i = 0; i < lxSnapShots.Count; i++)
                            {
                                lxCharacterDisplays.Add(new GlobalData.MainMenu.CharacterDisplay(lxSnapShots[i]));
                            }
                            // Queues prerendering so the new portraits are drawn before their
                            // cards are shown.
                            Program.game.xRenderMaster.AddToPrerenderQueue(delRender);
                            bInCharacterSelect = true;
                            master.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        }

                        // The server sends subtype 1 with the encounter as UInt16.
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            OutMessage xMessage = Program.game._Network_CreateMessage();
                            xMessage.Write((byte)255);
                            xMessage.Write((byte)38);
                            xMessage.Write((byte)1);
                            xMessage.Write((UInt16)enSelectedEncounter);
                            Program.game._Network_SendMessage(xMessage, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                    else
                    {
                        // Clients can't pick from the grid; the warning stays up until dismissed.
                        bInClientWarning = true;
                        master.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        return;
                    }
                }

            }
            else
            {
                //do selection.
                if (xInputMenu.Left.bPressed || xInputMenu.Right.bPressed)
                {
                    // With two tiles, (n + 1) % 2 toggles, so Left and Right do the same thing.
                    iSelectedCategory = (iSelectedCategory + 1) % 2;
                    master.xSoundSystem.PlayInterfaceCue("Menu_Move");
                }

                // MenuBack leaves the menu straight from the dashboard.
                if (xInputMenu.MenuBack.bPressed)
                {
                    ExitMenu();
                    master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }

                if (xInputMenu.Action.bPressed)
                {
                    // Only tile 0 opens the grid, starting at the first entry.
                    if (iSelectedCategory == 0)
                    {
                        bInList = true;
                        master.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        iListSelection = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a single-room boss floor for the encounter, applies each chosen snapshot to its
        /// player and, off clients, starts the level switch.
        /// </summary>
        public static void StartChallenge(Room.BossEncounters enBoss, Dictionary<byte, PlayerView> dbyxChosenSnapshots)
        {

            //Backup for error reasons.
            Program.game._Saving_SaveRogueToFile();

            #region Debug only
            // The debug flag replaces whatever encounter was chosen.
            if (CAS.IsDebugFlagSet("arena"))
                enBoss = Room.BossEncounters.WinterElder;
            #endregion

            //create proper floor and place the proper encounter on.

            Room xRoom = new Room(new Random(0));
            // Random(0) gives a fixed seed, so the room's generated values come out the same on
            // every start.
            Floor xFloor = new Floor();
            xFloor.lxRooms.Add(xRoom);
            // The floor holds only this one room, at grid point 5,5.
            xRoom.v2Pos = new Point(5, 5);
            xRoom.enBossEncounter = enBoss;
            xFloor.enRegion = Level.WorldRegion.EverelmeVost;
            // The floor region stays EverelmeVost; the per-encounter settings below change the
            // session's current region instead.
            xRoom.enRoomType = Room.RoomTypes.Boss;

            // Player count for the run is taken from the current session.
            CAS.RogueLikeSession.iPlayersInRun = CAS.NumberOfPlayers;

            #region Room Settings
            //Set up this in the custom room settings whatever
            if (xRoom.enBossEncounter == Room.BossEncounters.RegularGigaSlime)
            {
                // Only some encounters set a room size; the rest keep the Room defaults.
                xRoom.iRoomHeight = 200;
                xRoom.iRoomWidth = 400;
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.EverelmeVost;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.RedGigaSlime)
            {
                xRoom.iRoomHeight = 200;
                xRoom.iRoomWidth = 400;
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.EverelmeVost;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.VilyaElite)
            {
                xRoom.iRoomHeight = 160;
                xRoom.iRoomWidth = 360;
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.EverelmeVost;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.WhiteRabbyAndFriends)
            {
                xRoom.iRoomHeight = 180;
                xRoom.iRoomWidth = 360;
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.EverelmeVost;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.TerrorWeed)
            {
                xRoom.iRoomHeight = 200;
                xRoom.iRoomWidth = 400;
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.HalloweenForest;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.PumpKing)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.HalloweenForest;
                xRoom.iRoomHeight = 180;
                xRoom.iRoomWidth = 370;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.Halloweed)
            {
                // Steps the seed up until seed % 4 equals 0; a seed of 7 becomes 8. VilyaSolo and
                // BeeHive below target remainders 2 and 1, so 7 becomes 10 or 9.
                while (xRoom.iRandSeed % 4 != 0)
                    xRoom.iRandSeed++;
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.PillarMountains;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.VilyaSolo)
            {
                while (xRoom.iRandSeed % 4 != 2)
                    xRoom.iRandSeed++;
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.PillarMountains;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.BeeHive)
            {
                while (xRoom.iRandSeed % 4 != 1)
                    xRoom.iRandSeed++;
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.PillarMountains;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.Phaseman)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.FlyingFortress;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.CrystalChallenge)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.FlyingFortress;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.Gund4m)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.FlyingFortress;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.Marino)
            {
                xRoom.iRoomHeight = 180;
                xRoom.iRoomWidth = 360;
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.Winterland;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.FrostlingYeti)
            {
                xRoom.iRoomHeight = 200;
                xRoom.iRoomWidth = 360;
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.Winterland;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.ToyMachine)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.Winterland;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.QueenBee)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.MtBloom;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.BlackFerrets)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.MtBloom;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.PowerFlower)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.MtBloom;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.CursedPriestess)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.TimeTemple;
                // Adds a variance flag to the room's properties while keeping any already set.
                xRoom.enPropertyFlags |= Room.RoomProperties.RoomVarianceC;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.GiantThornWorm)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.TimeTemple;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.AncientMimic)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.TimeTemple;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.WinterElder)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.SeasonTemple;
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.SeasonHydras)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.SeasonTemple;
                // Adds this key item flag to the active session flags for this encounter only.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.FlagID_KeyItem_AO_UniversalTranslator);
            }
            if (xRoom.enBossEncounter == Room.BossEncounters.SummerAndAutumn)
            {
                Program.game.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.SeasonTemple;
            }
            #endregion

            // Installs the new floor and room as current and marks the session as arena practice.
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor = xFloor;
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom = xRoom;
            Program.game.xGameSessionData.xRogueLikeSession.bInArenaPractice = true;
            // Resets the per-floor damage and hit counters before the fight.
            Program.game.xGameSessionData.xRogueLikeSession.iDamageTakenOnFloor = 0;
            Program.game.xGameSessionData.xRogueLikeSession.fHitsTakenOnFloor = 0f;

            // Saves every player's current gender, clothes, hat, facegear and hairdo; an empty
            // slot is stored as _NoArmor.
            foreach (PlayerView i in Program.game.dixPlayers.Values)
            {
                CAS.RogueLikeSession.dxxSavedAppearances[i] = new GameSessionData.RogueLikeSession.SavedAppearance(i.xViewStats.bIsMale,
                    i.xEquipment.xClothingSet, i.xEquipment.xHatStyle == null ? ItemCodex.ItemTypes._NoArmor : i.xEquipment.xHatStyle.enItemType,
                    i.xEquipment.xFacegearStyle == null ? ItemCodex.ItemTypes._NoArmor : i.xEquipment.xFacegearStyle.enItemType,
                    i.xEquipment.xHairdo == null ? ItemCodex.ItemTypes._NoArmor : i.xEquipment.xHairdo.enItemType);
            }

            //Put all these people on the level.
            foreach (var kvPlayer in dbyxChosenSnapshots)
            {
                // Looks up each chosen player by number; a player not found is skipped and keeps
                // their own state.
                PlayerView xTarget = Program.game._Player_GetPlayerViewByNumber(kvPlayer.Key, true);
                if (xTarget != null)
                {
                    // Applies the chosen snapshot, then empties all four pin slots and restores
                    // full HP with death immunity off.
                    GameSessionData.RogueLikeSession.ArcadeModeRunSnapshot.FloorSnapshot.InsertPlayerSnapshotIntoView(kvPlayer.Value, xTarget);

                    //Get rid of pincodex.
                    for (int i = 0; i < 4; i++)
                        xTarget.xEquipment.lenEquippedPins[i] = PinCodex.PinType.No_Pin;
                    xTarget.xEntity.xBaseStats.iHP = xTarget.xEntity.xBaseStats.iMaxHP;
                    xTarget.xEntity.xBaseStats.bDeathImmune = false;
                }
            }

            // The camera key item is removed from the local player's inventory.
            CAS.LocalPlayer.xInventory.denxInventory.Remove(ItemCodex.ItemTypes._KeyItem_Camera);//See it for yourself.

            // Only non-clients start the level switch; the two numbers are passed through as
            // given.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                Program.game._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_TestMoset), 3, 0);
            // The hard curse sets difficulty 3 and the easy treat 0; with neither equipped the
            // base difficulty is left as it was.
            if (CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_Hard))
                GameSessionData.iBaseDifficulty = 3;
            else if (CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Treat_Easy))
                GameSessionData.iBaseDifficulty = 0;

            // Plays the confirm cue once everything is set up.
            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
        }

    }
}
