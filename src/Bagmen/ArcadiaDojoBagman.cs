/*
 * Runs a dojo challenge mode for up to four players. One DojoInstance per player number owns an
 * arena, a fade overlay, a list of spawned enemies and phase counters, and Update drives all of
 * them once per frame. A challenge fades to black through iSummonStage; SetupChallenge then hands
 * control to the server, which places the player, spawns enemies in TrueSetupChallenge and
 * advances phases in UpdateChallenge. OnHitByAttack decides defeat, hints or praise.
 * DefeatedInChallenge or ChallengeVictory then opens a result screen whose input leads to
 * RestartChallenge or QuitChallenge, while byte messages keep a remote client's instance in step
 * with the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bagmen;
using Behaviours;
using Microsoft.Xna.Framework.Input;
using Watchers;
using Microsoft.Xna.Framework.Audio;

namespace Bagmen
{
    /// <summary>
    /// Owns the per-player instances, forwards frame updates to them, and decodes the byte messages
    /// and float instructions that cross the network. An instance's index in lxDojoInstances equals
    /// the player number on the server it serves, and most message handlers use that number
    /// directly as the index.
    /// </summary>
    public class ArcadiaDojoBagman : Bagman
    {
        /// <summary>
        /// Holds four entries, indexed by player number on the server (0 to 3). The client-side
        /// handling of the enemy-clear message (first byte 100) always targets index 0, whichever
        /// player the enemies belonged to.
        /// </summary>
        public List<ArcadiaDojoBagman.DojoInstance> lxDojoInstances = new List<ArcadiaDojoBagman.DojoInstance>();

        /// <summary>
        /// Values travel as single bytes: SetupChallenge writes the active challenge as one byte,
        /// and OnInstruction and the server message handler cast a byte back. Every value must
        /// therefore fit in 0 to 255 and mean the same on server and client.
        /// </summary>
        public enum DojoChallenge : byte
        {
            None = 0,
            UltraBasic = 1, //TUTORIAL
            PillarMountains = 2,
            DoubleBee = 3,
            Evergrind = 4,
            Halloween = 5,
            Jacks = 6,
            FlyingFortress = 7,
            Seasonne = 8,
            Marino = 9,
            SmashieBashie = 10,
            SeasonChange = 11,
            MtBloom = 12,
            TaiMing = 13,

            Identification = 14,

            UNDEFINED = 255
        }

        /// <summary>
        /// Builds one instance per player number 0 to 3. Each instance registers its arena walls in
        /// its own constructor, so all four arenas exist as soon as the bagman does, whether or not
        /// that player is present.
        /// </summary>
        public ArcadiaDojoBagman()
        {
            for (int i = 0; i < 4; i++)
            {
                lxDojoInstances.Add(new DojoInstance(this, (byte)i));
            }
        }

        public override void Update()
        {
            // Every instance is ticked each frame, including those for absent players;
            // DojoInstance.Update returns at once when neither a fight nor a fade is running.
            for (int i = 0; i < lxDojoInstances.Count; i++)
            {
                lxDojoInstances[i].Update();
            }
        }

        /// <summary>
        /// Message layout depends on role. On a client the first byte is either 100, for the
        /// enemy-clear list written by the server's ClearEnemies, or a player number followed by an
        /// instruction byte written by SendSimpleMessageToClient, SetupChallenge or DoSpecialStuff.
        /// On the server the first byte is compared against 0 and 1, where 1 is the tag a client's
        /// SetupChallenge writes before the challenge byte.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                byte byConnectionID = msg.ReadByte();
                // 100 marks the list a server builds in ClearEnemies: one count byte, then that
                // many 16-bit enemy IDs. IDs missing from the local enemy dictionary are skipped.
                // The rebuilt list on instance 0 is then cleared locally; the client's
                // ClearEnemies sends nothing back because its role check fails.
                if (byConnectionID == 100)
                {
                    lxDojoInstances[0].lxEnemies = new List<Enemy>();
                    byte count = msg.ReadByte();
                    for (int i = 0; i < count; i++)
                    {
                        ushort iID = msg.ReadUInt16();
                        if (Program.game.dixEnemyList.ContainsKey(iID))
                        {
                            lxDojoInstances[0].lxEnemies.Add(Program.game.dixEnemyList[iID]);
                        }
                    }
                    lxDojoInstances[0].ClearEnemies();
                }
                // Reading stops here for messages meant for another player's instance. A 100
                // message also ends here after its list, unless 100 happens to equal the local
                // player's number.
                if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer != byConnectionID)
                {
                    return;
                }
                byte byInstruction = msg.ReadByte();
                // 0x14 is 20, the shake amount used for every camera shake these instructions
                // trigger; OnHitByAttack uses the same 20 when it shows feedback directly on the
                // server.
                int iMaxPlusDamageAmount = 0x14;
                switch (byInstruction)
                {
                    // Instruction 0 replays a DoSpecialStuff call from the server with its change
                    // byte, so the client equips the same items and shows the same lines for the
                    // phase that just began.
                    case 0:
                        {
                            lxDojoInstances[byConnectionID].DoSpecialStuff(msg.ReadByte());
                            break;
                        }
                    // Instruction 1 is the server's reply from SetupChallenge once it has built
                    // the arena; it moves the client out of summon stage 2 into the fade-in and
                    // runs the client's own TrueSetupChallenge.
                    case 1:
                        {
                            lxDojoInstances[byConnectionID].ServerReadyConfirmation();
                            break;
                        }
                    // Instructions 2, 3 and 5 mirror the feedback OnHitByAttack shows for a local
                    // player. 2 is a shield broken too early, shown with one of three random lines
                    // (Next(3) gives 0 to 2, so the suffix is 1 to 3) and a shake.
                    case 2:
                        {
                            int iChit = CAS.RandomInVisual.Next(3) + 1;
                            lxDojoInstances[byConnectionID].ShowHelpfulBubble("MasterJiTooEarly0" + iChit, 150);
                            CAS.Camera.SetShake(iMaxPlusDamageAmount);
                            break;
                        }
                    case 3:
                        {
                            // Instruction 3 opens the same 15-frame window the server would open
                            // locally; if shield is pressed before it runs out, Update shows the
                            // too-late line.
                            lxDojoInstances[byConnectionID].iPossiblyTooLate = 15;
                            CAS.Camera.SetShake(iMaxPlusDamageAmount);
                            break;
                        }
                    case 4:
                        {
                            // Instruction 4 is a perfect guard; TryPraiseBubble still applies its
                            // own cooldown, helpful-bubble and player-number checks on this
                            // machine.
                            lxDojoInstances[byConnectionID].TryPraiseBubble();
                            break;
                        }
                    case 5:
                        {
                            // Instruction 5 is a hit from an attack that ignores shields or
                            // crushes even perfect guard, which cannot be blocked.
                            lxDojoInstances[byConnectionID].ShowHelpfulBubble("MasterJiCannotBePerfectGuarded01", 150);
                            CAS.Camera.SetShake(iMaxPlusDamageAmount);
                            break;
                        }
                    case 6:
                        {
                            // Instructions 6 and 7 run the client's defeat and victory handling.
                            // Their enemy clearing is skipped because the role is client, and
                            // since the instance number matches the local player they open the
                            // result screen instead of sending a message again.
                            lxDojoInstances[byConnectionID].DefeatedInChallenge();
                            break;
                        }
                    case 7:
                        {
                            lxDojoInstances[byConnectionID].ChallengeVictory();
                            break;
                        }
                }                
            }
            else
            { 
                byte byPlayerNumber = msg.ReadByte();
                if (byPlayerNumber == 0) //Player host, doesn't need to send instructions to itself
                { 
                    return;
                }
                // Tag 1 comes from a client's SetupChallenge and is followed by the challenge
                // byte. Messages from connections without a player view are dropped; the target
                // instance is chosen from the sender's player number, not from a byte in the
                // message.
                if (byPlayerNumber == 1)
                {
                    if (!Program.game.dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                    {
                        return;
                    }
                    PlayerView pv = Program.game.dixPlayers[msg.iConnectionIdentifier];
                    ArcadiaDojoBagman.DojoChallenge enChallenge = (ArcadiaDojoBagman.DojoChallenge)msg.ReadByte();
                    lxDojoInstances[pv.xEntity.byPlayerNumberOnServer].enActiveChallenge = enChallenge;
                    // On the server SetupChallenge subscribes the hit handler, builds the
                    // challenge through TrueSetupChallenge and replies with instruction 1 to the
                    // client that asked.
                    lxDojoInstances[pv.xEntity.byPlayerNumberOnServer].SetupChallenge();
                }
            }        
        }

        /// <summary>
        /// Spawns a giant worm tail spell whose owner is a throwaway Enemy with a StaticBehaviour,
        /// so no real enemy has to exist for it. The server passes the player as priority target
        /// and broadcasts instruction 6 with the ID, position and direction; receivers rebuild the
        /// tail through OnInstruction with no target. The hit box mask is set to 2 and the arcade
        /// trap flag is set on every side.
        /// </summary>
        public void SpawnTail(ushort iID, Vector2 v2Spot, byte byDir, WorldActor xTarget)
        {
            _EnemySpells_GiantWormTail xInstance = (_EnemySpells_GiantWormTail)Program.game._EntityMaster_AddSpellInstance
                (iID, SpellCodex.SpellTypes._EnemySkill_GiantWormTail, this, v2Spot, false);
            Enemy xDummyEnemy = new Enemy();
            xDummyEnemy.xBehaviour = new StaticBehaviour();
            xInstance.SetInfo(xDummyEnemy, byDir);
            xInstance.xPriorityTarget = xTarget;
            xInstance.xPartThatIsThis = null;
            xInstance.colHitBox.ibitLayers = 2;
            xInstance.bArcadeModeTrapVersion = true;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                base.SendNetworkInstruction(6, iID, v2Spot.X, v2Spot.Y, byDir);
            }
        }

        /// <summary>
        /// Instruction parameters arrive as floats. ID 0 carries a challenge value cast through
        /// ushort to byte, so 5.0 becomes Halloween; only a non-client applies it, always to
        /// instance 0, and starts the black fade by setting summon stage 1. ID 6 replays a
        /// SpawnTail broadcast from the server.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                ArcadiaDojoBagman.DojoChallenge enChallenge = (ArcadiaDojoBagman.DojoChallenge)((byte)(ushort)afParams[0]);
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    lxDojoInstances[0].enActiveChallenge = enChallenge;
                    lxDojoInstances[0].iSummonStage = 1;
                }
                return;
            }
            if (byInstructionID == 6)
            {
                SpawnTail((ushort)afParams[0], new Vector2(afParams[1], afParams[2]), (byte)afParams[3], null);
            }
        }

        /// <summary>
        /// Detaches each instance's hit handler from the player with the same number.
        /// SetupChallenge attaches it on the server, and without this step the entity would keep
        /// calling OnHitByAttack after the zone is left.
        /// </summary>
        public override void OnZoneOut()
        {
            for (int i = 0; i < lxDojoInstances.Count; i++)
            {
                PlayerView pvCurrentPlayer = Program.game._Player_GetPlayerViewByNumber((byte)i, true);
                if (pvCurrentPlayer != null)
                {
                    pvCurrentPlayer.xEntity.HitByAttack -= lxDojoInstances[i].OnHitByAttack;
                }
            }
        }

        /// <summary>
        /// One player's challenge: fade stages, fight phases, result screen and network replies. It
        /// implements ICanHazInput_ReleaseOnZone so it can be placed in xStolenInput while a result
        /// screen is open, receiving menu input through ProcessInput until it hands input back.
        /// </summary>
        public class DojoInstance : ICanHazInput_ReleaseOnZone
        {
            /// <summary>
            /// Phase within the active challenge. UpdateChallenge reads and advances it,
            /// TrueSetupChallenge resets it to 0, and OnHitByAttack checks it for SmashieBashie and
            /// TaiMing perfect guards.
            /// </summary>
            public int iState;
            /// <summary>
            /// Frames spent in the current summon stage; each stage entry resets it to 0.
            /// </summary>
            public int iFadeCounter;
            /// <summary>
            /// Frame counter for the current phase, normally reset to 0 at each phase change;
            /// DoubleBee setup starts it at -30 to lengthen the first wait.
            /// </summary>
            public int iChallengeCounter;
            /// <summary>
            /// Enemies created through PrepareEnemy. On the server Update drops defeated ones each
            /// frame, and most phases advance only once this list is empty.
            /// </summary>
            public List<Enemy> lxEnemies = new List<Enemy>();
            public ArcadiaDojoBagman.DojoChallenge enActiveChallenge;
            public ArcadiaDojoBagman xBagman;
            /// <summary>
            /// Player number on the server this instance serves; written first in every
            /// server-to-client instance message so clients can filter.
            /// </summary>
            byte byPlayerNumber;
            /// <summary>
            /// 0 selects Retry and 1 selects Quit on the defeat screen; TrueSetupChallenge resets
            /// it to 0.
            /// </summary>
            byte byRetrySelection;
            /// <summary>
            /// Frames left before the attempt counts as lost; TrueSetupChallenge sets 20000 or
            /// 30000 and only the server decrements it.
            /// </summary>
            public int iTimer;
            /// <summary>
            /// 0 while no loss is pending. A hit that gets through sets it to 1, and Update counts
            /// it up to 20 before calling DefeatedInChallenge.
            /// </summary>
            public int iDefeatCounter;
            /// <summary>
            /// Frames the result screen has been drawn, advanced in GUIRender. Defeat starts it at
            /// 0 and victory at -20, which delays the victory animation by 20 frames.
            /// </summary>
            public int iGUICounter;
            /// <summary>
            /// Draws GUIRender. It is registered as an absolute GUI component when a result screen
            /// opens and unregistered by TrueSetupChallenge and TrueQuitChallenge.
            /// </summary>
            public DelegateRenderComponent delRender;
            /// <summary>
            /// Frames until another praise bubble may appear; set to 120 and counted down in
            /// Update.
            /// </summary>
            public int iPraiseBubbleCooldown;
            /// <summary>
            /// Frames left on the open helpful bubble. While above 0 ShowHelpfulBubble and
            /// TryPraiseBubble show nothing.
            /// </summary>
            public int iInHelpfulBubble;
            /// <summary>
            /// Fade state: 1 fades to black, 2 waits for setup, 3 fades back in, 10 fades to black
            /// for quitting and 12 fades back in after it. -1 and 0 both mean idle; it starts at
            /// -1.
            /// </summary>
            public int iSummonStage = -1;
            /// <summary>
            /// Top-left corner of this player's arena in world units; wall, spawn, camera and NPC
            /// positions are offsets from it.
            /// </summary>
            public Vector2 v2TopLeft;
            /// <summary>
            /// Pen walls added by SetupEnclosedColliders, kept so TrueSetupChallenge can unregister
            /// them before the next attempt.
            /// </summary>
            public List<Collider> lcolTemporary = new List<Collider>();
            /// <summary>
            /// True while the fight runs. OnHitByAttack ignores hits and the server skips fight
            /// logic while it is false.
            /// </summary>
            public bool bInChallenge;
            /// <summary>
            /// Set by RestartChallenge; while true, summon stages 1, 3 and 12 step two frames per
            /// update. No method in this class sets it back to false.
            /// </summary>
            public bool bRestarting;
            /// <summary>
            /// Reset to true on every setup; UltraBasic and Jacks turn it off so their scripted
            /// lines are not interrupted by praise.
            /// </summary>
            public bool bAllowPraiseBubbles = true;
            /// <summary>
            /// Picks the victory branch of GUIRender and ProcessInput and the ending dialogue in
            /// TrueQuitChallenge; TrueSetupChallenge clears it.
            /// </summary>
            bool bVictoryPrompt;
            /// <summary>
            /// Frames left in the window after an unshielded hit during which pressing shield is
            /// reported as too late.
            /// </summary>
            public int iPossiblyTooLate;
            /// <summary>
            /// Losses since the last EnterChallenge. DoubleBee also sets it to 100, and values of
            /// 100 or more select its fast variant.
            /// </summary>
            int iLossesInARow;

            /// <summary>
            /// Full-screen overlay whose alpha the summon stages animate; it must exist before any
            /// fade stage runs.
            /// </summary>
            public OverlayRenderComponent rc;

            /// <summary>
            /// Arenas sit at x = 9000 + 1000 × (player number + 1), y = 9000, so player 0 gets
            /// (10000, 9000) and player 3 gets (13000, 9000). Three static boxes on layer 5 form
            /// fixed arena walls; for player 0 the first spans x 10072 to 10149 and y 9167 to 9441.
            /// They are not kept in lcolTemporary, so setups leave them in place.
            /// </summary>
            public DojoInstance(ArcadiaDojoBagman xBagman, byte byPlayerNumber)
            {
                this.xBagman = xBagman;
                this.byPlayerNumber = byPlayerNumber;
                delRender = new DelegateRenderComponent(GUIRender);
                v2TopLeft = new Vector2(9000, 9000) + new Vector2(1000 * (byPlayerNumber + 1), 0);
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider((int)v2TopLeft.X + 72, (int)v2TopLeft.Y + 167, 77, 274) { ibitLayers = Utility.CreateIntMask(new int[] { 5 }) });
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider((int)v2TopLeft.X + 99, (int)v2TopLeft.Y + 403, 451, 65) { ibitLayers = Utility.CreateIntMask(new int[] { 5 }) });
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider((int)v2TopLeft.X + 492, (int)v2TopLeft.Y + 144, 117, 302) { ibitLayers = Utility.CreateIntMask(new int[] { 5 }) });
            }

            /// <summary>
            /// Local start of a challenge. The overlay is created once as a 640×360 black rectangle
            /// at alpha 0 and reused afterwards; stage 1 then darkens it over 30 frames before
            /// SetupChallenge runs. Resetting the loss count here also drops the DoubleBee
            /// fast-variant flag.
            /// </summary>
            public void EnterChallenge(ArcadiaDojoBagman.DojoChallenge enChallenge)
            {
                iLossesInARow = 0;
                enActiveChallenge = enChallenge;
                if (rc == null)
                {
                    rc = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                    rc.fAlpha = 0f;
                }
                Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(rc, false);
                iSummonStage = 1;
                iFadeCounter = 0;
            }

            /// <summary>
            /// Begins the quit fade at stage 10; Update calls TrueQuitChallenge once the screen is
            /// fully dark. rc must already exist, which holds after EnterChallenge or
            /// TrueSetupChallenge.
            /// </summary>
            public void QuitChallenge()
            {
                iSummonStage = 10;
                iFadeCounter = 0;
                if (!rc.bRegistered)
                {
                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(rc, false);
                }
            }

            /// <summary>
            /// Tears down an attempt. It restores full colour, closes the result screen, clears
            /// enemies, moves the player home, unsubscribes the hit handler and resets the loadout
            /// to wooden sword and shield with the four challenge spells at level 0. For the local
            /// player it also ends the camera override, clears bInDojoPractice, passes the
            /// challenge to the dojo menu and starts a dialogue chosen by bVictoryPrompt.
            /// </summary>
            public void TrueQuitChallenge()
            {
                iDefeatCounter = 0;
                Program.game.xRenderMaster.fDesaturatePostProcess = 1f;
                delRender.Unregister();
                // With an empty list ClearEnemies is skipped, so the server sends no clear
                // message.
                if (lxEnemies.Count > 0)
                {
                    ClearEnemies();
                }
                PlayerView pvCurrentPlayer = Program.game._Player_GetPlayerViewByNumber(byPlayerNumber, true);
                if (pvCurrentPlayer != null)
                {
                    // The player returns to (9000, 9000) + (320, 180) = (9320, 9180); the loop
                    // below then picks the level partition containing that point.
                    pvCurrentPlayer.xEntity.xTransform.SetBoth(new Vector2(9000, 9000) + new Vector2(320, 180));
                    pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                    ((Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou] as NPC).xRenderComponent as NPCRenderComponent).SwitchAnimation(2);
                    // The first partition whose physical area contains the new position becomes
                    // the current bounds and is entered, so level bounds follow the teleport.
                    foreach (Level.LevelPartition llp in Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions)
                    {
                        if (llp.recPhysicalArea.Contains(new Point((int)pvCurrentPlayer.xEntity.xTransform.v2Pos.X, (int)pvCurrentPlayer.xEntity.xTransform.v2Pos.Y)))
                        {
                            Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = llp.recPhysicalArea;
                            Program.game._Level_EnterPartition(llp);
                            break;
                        }
                    }
                    // After removal, hits on this entity no longer reach OnHitByAttack until
                    // SetupChallenge subscribes it again.
                    pvCurrentPlayer.xEntity.HitByAttack -= OnHitByAttack;
                    if (pvCurrentPlayer == CAS.LocalPlayer)
                    {
                        Program.game.xCamera.EndViewportOverride();
                        ArcadiaBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<ArcadiaBagman>();
                        xBagman.bInDojoPractice = false;
                        // The dojo menu receives the challenge just ended, whether it was won or
                        // lost.
                        Program.game.xShopMenu.xDojoMenu.enChallengeToStar = enActiveChallenge;
                        if (bVictoryPrompt)
                        {
                            // A UltraBasic win always gets the tutorial-complete dialogue; other
                            // wins check for a belt reward first.
                            if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.UltraBasic)
                            {
                                Program.game._Dialogue_EnterWorldDialogue("MasterJi_TutorialComplete01", false, "");
                            }
                            else
                            {
                                // A result other than Null means a belt is due, which selects the
                                // new-belt dialogue over the plain victory one.
                                ItemCodex.ItemTypes itBeltReward = Program.game._RogueLike_CheckDojoBeltReward();
                                if (itBeltReward != ItemCodex.ItemTypes.Null)
                                {
                                    Program.game._Dialogue_EnterWorldDialogue("MasterJi_NewBelt01", false, "");
                                }
                                else
                                {
                                    Program.game._Dialogue_EnterWorldDialogue("MasterJi_AfterVictory01", false, "");
                                }                                
                            }
                        }
                        else
                        {
                            // Defeat picks one of five lines: Next(5) gives 0 to 4, so the suffix
                            // is 1 to 5.
                            Program.game._Dialogue_EnterWorldDialogue("MasterJi_AfterDefeat0" + (CAS.RandomInVisual.Next(5) + 1), false, "");
                        }
                        
                    }
                    // Re-equips the default gear whatever the challenge handed out, then heals
                    // shield damage by 10000 so the shield starts intact.
                    Program.game._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, pvCurrentPlayer, false);
                    Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_WoodenShield, pvCurrentPlayer, false);
                    pvCurrentPlayer.xEntity.xBaseStats.HealShieldDamage(10000f);
                    // Each spell a challenge can grant is set to level 0 and removed from the
                    // quickslots so it does not carry over outside the dojo.
                    pvCurrentPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Fireball, 0);
                    pvCurrentPlayer.xEquipment.EmptyQuickslotsWithSpell(SpellCodex.SpellTypes._Magic_Fire_Fireball);
                    pvCurrentPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Ice_IceNova, 0);
                    pvCurrentPlayer.xEquipment.EmptyQuickslotsWithSpell(SpellCodex.SpellTypes._Magic_Ice_IceNova);
                    pvCurrentPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Wind_ChainLightning, 0);
                    pvCurrentPlayer.xEquipment.EmptyQuickslotsWithSpell(SpellCodex.SpellTypes._Magic_Wind_ChainLightning);
                    pvCurrentPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash, 0);
                    pvCurrentPlayer.xEquipment.EmptyQuickslotsWithSpell(SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash);
                    // Death immunity is granted in TrueSetupChallenge and removed only here.
                    pvCurrentPlayer.xEntity.xBaseStats.bDeathImmune = false;
                }
            }

            /// <summary>
            /// Removes every tracked enemy at once with a pixel-explosion fade and no death effect.
            /// Some behaviours hold render components or sound cues outside the enemy's main render
            /// component, so each such type has them faded, unregistered or stopped here before the
            /// entity master destroys the enemy. On the server the removed IDs are then sent so the
            /// client clears its copies.
            /// </summary>
            public void ClearEnemies()
            {
                List<ushort> lxClearedOut = new List<ushort>();
                foreach (Enemy ene in lxEnemies)
                {
                    // The explosion is built from the render component before the enemy is flagged
                    // for destruction.
                    new FadeAwayInPixelExplosion(ene.xRenderComponent, 0, 2f, 0.95f, 5, 15, false);
                    lxClearedOut.Add(ene.iID);
                    ene.enDeathEffect = SortedAnimated.SortedAnimatedEffects.None;
                    ene.bToBeDestroyed = true;
                    // A Pecko's ball components and head component are separate from its main
                    // render component, so each is faded and unregistered on its own.
                    if (ene.enType == EnemyCodex.EnemyTypes.Pecko)
                    {
                        BirdieAI xBirdy = ene.xBehaviour as BirdieAI;
                        foreach (StaticRenderComponent rcs in xBirdy.lxBallz)
                        {
                            new FadeAwayInPixelExplosion(rcs, 0, 2f, 0.95f, 5, 15, false);
                            rcs.Unregister();
                        }
                        new FadeAwayInPixelExplosion(xBirdy.xRCHead, 0, 2f, 0.95f, 5, 15, false);
                        xBirdy.xRCHead.Unregister();
                    }
                    else if (ene.enType == EnemyCodex.EnemyTypes.Wisp)
                    {
                        BallSparkAI xWisp = ene.xBehaviour as BallSparkAI;
                        // The Wisp's shadow may be null, so it is unregistered only when present.
                        if (xWisp.xShadowLol != null)
                        {
                            xWisp.xShadowLol.Unregister();
                        }
                    }
                    else if (ene.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn)
                    {
                        SoloHydraAI xWisp = ene.xBehaviour as SoloHydraAI;
                        foreach (SoloHydraAI.HydraBall hb in xWisp.lxBalls)
                        {
                            new FadeAwayInPixelExplosion(hb.xRC, 0, 2f, 0.95f, 5, 15, false);
                            hb.xRC.Unregister();
                        }
                    }
                    else if (ene.enType == EnemyCodex.EnemyTypes.TimeTemple_Echo)
                    {
                        // For an Echo the blink-slash target is flagged for destruction, the sword
                        // and its shadow are removed and the idle sound is stopped, each only if
                        // present.
                        EchoOfMadnessAI xBraveStone = ene.xBehaviour as EchoOfMadnessAI;
                        if (xBraveStone.xBlinkSlashTarget != null)
                        {
                            xBraveStone.xBlinkSlashTarget.bToBeDestroyed = true;
                        }
                        if (xBraveStone.xSwordARC != null)
                        {
                            new FadeAwayInPixelExplosion(xBraveStone.xSwordARC, 0, 2f, 0.95f, 5, 15, false);
                            xBraveStone.xSwordARC.Unregister();
                        }
                        if (xBraveStone.xSwordShadow != null)
                        {
                            xBraveStone.xSwordShadow.Unregister();
                        }
                        if (xBraveStone.cueIdleNoise != null)
                        {
                            xBraveStone.cueIdleNoise.Stop();
                        }
                    }
                    else if (ene.enType == EnemyCodex.EnemyTypes.TimeTemple_Worm)
                    {
                        BurroWormAI xBurrowWorm = ene.xBehaviour as BurroWormAI;
                        if (xBurrowWorm.cueDiggingNoise != null)
                        {
                            // The digging sound is stopped and its reference cleared.
                            xBurrowWorm.cueDiggingNoise.Stop();
                            xBurrowWorm.cueDiggingNoise = null;
                        }
                    }
                    else if (ene.enType == EnemyCodex.EnemyTypes.TimeTemple_Statue)
                    {
                        BasicStatueAI xStatue = ene.xBehaviour as BasicStatueAI;
                        if (xStatue.xShadow != null)
                        {
                            xStatue.xShadow.Unregister();                            
                        }
                    }
                    Program.game._EntityMaster_DestroyEnemy(ene.iID, false);
                }
                // The list is emptied after the loop, because changing a List inside a foreach
                // over it throws.
                lxEnemies.Clear();
                // Only the server sends. The count is written as one byte, so the list must hold
                // at most 255 enemies for the client to read every ID back (see code 100 in
                // OnAdvancedNetworkMessage).
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage outMsg = xBagman.CreateMessage(true);
                    outMsg.Write((byte)100);
                    outMsg.Write((byte)lxClearedOut.Count);
                    for (int i = 0; i < lxClearedOut.Count; i++)
                    {
                        outMsg.Write(lxClearedOut[i]);
                    }
                    xBagman.SendMessage(outMsg);
                }
            }

            /// <summary>
            /// Retry path from the defeat screen: returns to stage 1 so the screen darkens and
            /// SetupChallenge runs again, keeping the loss count. bRestarting doubles the fade
            /// speed, so stage 1 and stage 3 each take 15 updates instead of 30.
            /// </summary>
            public void RestartChallenge()
            {
                bRestarting = true;
                iSummonStage = 1;
                iFadeCounter = 0;
                if (rc.bRegistered)
                {
                    rc.Unregister();
                }
                Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(rc, false);
            }

            /// <summary>
            /// Ends the attempt as a loss, reached from the server's time limit or defeat delay, or
            /// on a client from code 6. On the instance's own machine it stops movement, opens the
            /// defeat screen through delRender and takes menu input; on the server for a remote
            /// player it sends code 6 instead.
            /// </summary>
            public void DefeatedInChallenge()
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    ClearEnemies();
                }
                // Any loss resets the dojo menu's star counter to 0.
                Program.game.xShopMenu.xDojoMenu.iStarCounter = 0;
                iLossesInARow++;
                iTimer = 0;
                bInChallenge = false;
                iGUICounter = 0;
                if (byPlayerNumber == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                {
                    Program.game._Input_StopAllMovement();
                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(delRender, true);
                    Program.game.xStolenInput = this;
                    // The try-again line is skipped only when a helpful bubble is still open and
                    // no praise cooldown is running; otherwise it shows for 120 frames and starts
                    // a 120-frame cooldown.
                    if (iPraiseBubbleCooldown > 0 || iInHelpfulBubble <= 0)
                    {
                        // The NPC normally stands at arena y 157, world y 9157, which is under
                        // 9200, so the flag is true; the UltraBasic and DoubleBee spot at world y
                        // 9279 makes it false.
                        bool bChatIsRightSide = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos.Y < 9200;
                        int iChit = CAS.RandomInVisual.Next(3) + 1;
                        Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiTryAgain0" + iChit,
                            bChatIsRightSide, 120, 120, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        iPraiseBubbleCooldown = 120;
                    }
                }
                else
                {
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        SendSimpleMessageToClient(6);
                    }                    
                }
            }

            /// <summary>
            /// Ends the attempt as a win. iGUICounter starts at -20, so GUIRender reaches 0 after
            /// 20 drawn frames and plays the victory sound at 30, 50 frames after the screen opens.
            /// </summary>
            public void ChallengeVictory()
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    ClearEnemies();
                }
                iTimer = 0;
                bInChallenge = false;
                bVictoryPrompt = true;
                iGUICounter = -20;
                if (byPlayerNumber == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                {
                    Program.game._Input_StopAllMovement();
                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(delRender, true);
                    Program.game.xStolenInput = this;                    
                    // HashSet.Add returns true only the first time a challenge is recorded, so the
                    // star counter is set only on a first clear.
                    if (CAS.LocalRogueLikeData.henDojoChallengesCompleted.Add(enActiveChallenge))
                    {
                        Program.game.xShopMenu.xDojoMenu.iStarCounter = 1;
                    }
                }
                else
                {
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        SendSimpleMessageToClient(7);
                    }
                }
            }

            /// <summary>
            /// Handles menu input while this instance is xStolenInput. On defeat, choices are
            /// accepted once iGUICounter passes 50, and an earlier Action press skips the animation
            /// to 40. On victory, Action skips to 40 and a press at 60 or later quits. Leaving
            /// hands input back and sets iMenuExitLock to 30 on attack, shield and both spell
            /// buttons.
            /// </summary>
            public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
            {
                if (!bVictoryPrompt)
                {
                    if (iGUICounter > 50)
                    {
                        if (xMenuInput.Up.bPressed || xMenuInput.Down.bPressed)
                        {
                            // Up and Down both toggle between Retry (0) and Quit (1), since there
                            // are only two options.
                            byRetrySelection = (byte)(byRetrySelection == 0 ? 1 : 0);
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                        }
                    }
                    if (xMenuInput.Action.bPressed)
                    {
                        if (iGUICounter > 50)
                        {
                            Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            Program.game.xStolenInput = null;
                            if (byRetrySelection == 0)
                            {
                                RestartChallenge();
                            }
                            else
                            {
                                QuitChallenge();
                            }
                            xGameInput.Attack.iMenuExitLock = 30;
                            xGameInput.Shield.iMenuExitLock = 30;
                            xGameInput.Spell02.iMenuExitLock = 30;
                            xGameInput.Spell01.iMenuExitLock = 30;
                        }
                        else
                        { 
                            // An early press jumps to 40, where the defeat text appears; eleven
                            // more drawn frames are then needed before a choice is accepted at 51.
                            if (iGUICounter < 40)
                            {
                                iGUICounter = 40;
                            }
                        }
                    }
                }
                else
                {
                    bool bBPressed = xMenuInput.MenuBack.bPressed;

                    if (xMenuInput.Action.bPressed)
                    {
                        // Example: a press at counter 10 sets it to 40; twenty drawn frames later
                        // it reaches 60 and a further press quits. A first press at 60 or later
                        // quits at once.
                        if (iGUICounter < 40)
                        {
                            iGUICounter = 40;
                        }
                        if (iGUICounter >= 60)
                        { 
                            QuitChallenge();
                            Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            Program.game.xStolenInput = null;
                            xGameInput.Attack.iMenuExitLock = 30;
                            xGameInput.Shield.iMenuExitLock = 30;
                            xGameInput.Spell02.iMenuExitLock = 30;
                            xGameInput.Spell01.iMenuExitLock = 30;
                        }
                    }
                }
            }

            /// <summary>
            /// Draws the result screen each frame and advances iGUICounter, which times every step.
            /// Defeat: the shield strip plays over the first 56 frames, a line wipes in from 34,
            /// the text pops in from 40 and the Retry/Quit box fades in from 48. Victory uses the
            /// same text timings with a longer shield strip and confetti at 34.
            /// </summary>
            public void GUIRender(SpriteBatch spriteBatch)
            {
                // The GUI surface is 640×360, so the centre is (320, 180).
                Vector2 v2CenterScreen = new Vector2(640, 360) / 2;
                if (!bVictoryPrompt)
                {
                    iGUICounter++;
                    // Desaturation drops 0.1 per frame and stops at 0.3: at counter 3 it is 0.7
                    // and from 7 on it stays 0.3.
                    Program.game.xRenderMaster.fDesaturatePostProcess = MathHelper.Max(0.3f, 1f - (iGUICounter / 10f));
                    //Shield
                    {
                        // Each frame of the shield strip is 71×107 pixels; counter / 4 selects it,
                        // reaching the last frame, 14, at counter 56.
                        int iFrame = MathHelper.Min(14, iGUICounter / 4);
                        spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_DojoDefeatShield, v2CenterScreen,
                            new Rectangle(iFrame * 71, 0, 71, 107), Color.White * delRender.fAlpha, 0f, new Vector2(36, 80), 1f, SpriteEffects.None, 0f);
                        if (iGUICounter == 1)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("DojoDefeatShieldComesDown");
                        }
                        int iShatterPoint = 34;
                        if (iGUICounter == iShatterPoint)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("DojoDefeatShieldShatters");
                        }
                    }
                    if (iGUICounter >= 34)
                    {
                        // The line widens over four frames: at counter 36 the portion is 0.5 and
                        // 68 of its 136 pixels are drawn.
                        float fPortion = (float)System.Math.Min(1, (iGUICounter - 34) / 4f);
                        spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_DojoLine, v2CenterScreen,
                            new Rectangle(0, 0, (int)(136 * fPortion), 11), Color.White * delRender.fAlpha, 0f, new Vector2(68, 6), 1f, SpriteEffects.None, 0f);
                    }
                    int iComeyBackPoint = 40;
                    if (iGUICounter >= iComeyBackPoint)
                    {
                        float fComePortion = 4f;
                        // For the first four frames after 40 only a white silhouette of the text
                        // is drawn, at 1.3 scale, with alpha rising 0.25 per frame.
                        float fBackPortion = (float)System.Math.Min(1, (iGUICounter - iComeyBackPoint) / fComePortion);
                        float fAfterglowPortion = 1f;
                        float fScale = 1f + 0.3f * fAfterglowPortion;
                        if (fBackPortion < 1f)
                        {
                            // Switching to the RenderAsWhite effect needs the batch ended and
                            // begun again with that effect; it is then restarted without the
                            // effect so later draws render normally.
                            spriteBatch.End();
                            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsWhite"].xEffect);
                            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_Dojo_Defeat, v2CenterScreen, null, Color.White * fAfterglowPortion * fBackPortion, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_Dojo_Defeat), fScale, SpriteEffects.None, 0f);
                            spriteBatch.End();
                            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                        }
                        else
                        {
                            // After the pop-in the afterglow fades over four frames: at counter 46
                            // it is 1 - (46 - 40 - 4) / 4 = 0.5, giving scale 1.15; from 48 it is
                            // 0 and the scale is 1.
                            fAfterglowPortion = (float)MathHelper.Max(0f, 1f - ((iGUICounter - iComeyBackPoint - fComePortion) / 4f));
                            fScale = 1f + 0.3f * fAfterglowPortion;
                            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_Dojo_Defeat, v2CenterScreen, null, Color.White * delRender.fAlpha, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_Dojo_Defeat), fScale, SpriteEffects.None, 0f);
                            // The white overlay is drawn over the normal text only while some
                            // afterglow remains.
                            if (fAfterglowPortion > 0)
                            {
                                spriteBatch.End();
                                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsWhite"].xEffect);
                                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_Dojo_Defeat, v2CenterScreen, null, Color.White * fAfterglowPortion * fBackPortion, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_Dojo_Defeat), fScale, SpriteEffects.None, 0f);
                                spriteBatch.End();
                                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                            }
                        }
                    }
                    // The box starts 8 frames after the text, at 48, and fades in over four
                    // frames.
                    int iRetryQuitPoint = iComeyBackPoint + 8;
                    if (iGUICounter >= iRetryQuitPoint)
                    { 
                        float fPortion = (float)System.Math.Min(1, (iGUICounter - iRetryQuitPoint) / 4f);
                        SpriteFont sfMenu = CAS.GetAppropriateFont("Menus", "DojoChallenge_Quit", FontManager.FontType.Bold8Spacing1);
                        Rectangle recBox = new Rectangle(266, 213, 103, 44);
                        int iMaxWidth = (int)MathHelper.Max(sfMenu.MeasureString(CAS.GetLibraryText("Menus", "DojoChallenge_Retry")).X, sfMenu.MeasureString(CAS.GetLibraryText("Menus", "DojoChallenge_Quit")).X);
                        // The box is as wide as the wider label plus 20 pixels, at least 80, and
                        // is centred on x 320.
                        recBox.Width = (int)MathHelper.Max(80, (float)(iMaxWidth + 20));
                        recBox.X = 320 - recBox.Width / 2;
                        GUI.RenderBoxTypeA(spriteBatch, delRender.fAlpha * fPortion, recBox);
                        string sText = CAS.GetLibraryText("Menus", "DojoChallenge_Retry");
                        // The selected option is white, the other gray; both fade with the box and
                        // with the render component's alpha.
                        Color colActualText = byRetrySelection == 0 ? Color.White : Color.Gray;
                        // Retry sits a quarter of the way down the box and Quit three quarters
                        // down, each centred by half its measured size.
                        Program.game._RenderMaster_RenderTextWithOutline(sfMenu, sText, new Vector2(recBox.Center.X, recBox.Top + recBox.Height / 4 + 4), Utility.Vector2_ToInts(sfMenu.MeasureString(sText) / 2), 1f, colActualText * fPortion * delRender.fAlpha, Color.Black * 0.3f * delRender.fAlpha * fPortion);
                        sText = CAS.GetLibraryText("Menus", "DojoChallenge_Quit");
                        colActualText = byRetrySelection == 1 ? Color.White : Color.Gray;
                        Program.game._RenderMaster_RenderTextWithOutline(sfMenu, sText, new Vector2(recBox.Center.X, recBox.Top + recBox.Height / 4 * 3 - 2), Utility.Vector2_ToInts(sfMenu.MeasureString(sText) / 2), 1f, colActualText * fPortion * delRender.fAlpha, Color.Black * 0.3f * delRender.fAlpha * fPortion);
                    }
                }
                else
                {
                    //Shield
                    {
                        // Victory starts the counter at -20, so the first step below runs after 20
                        // drawn frames.
                        iGUICounter++;
                        if (iGUICounter == 0)
                        {
                            // Open chat bubbles are closed only when the NPC stands below world y
                            // 9200, as after the UltraBasic and DoubleBee setups move it to y
                            // 9279.
                            if (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos.Y > 9200f)
                            {
                                foreach (Watcher watch in Program.game.xEntityMaster.lxWatchers)
                                { 
                                    if (watch is ArbitraryChatBubble)
                                    {
                                        (watch as ArbitraryChatBubble).Close();
                                    }
                                }
                            }
                        }
                        if (iGUICounter == 30)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("DojoVictory");
                        }
                        Program.game.xRenderMaster.fDesaturatePostProcess = MathHelper.Max(0.3f, 1f - (iGUICounter / 10f));
                        // The victory strip has 21 frames, reaching the last one at counter 80.
                        int iFrame = MathHelper.Min(20, iGUICounter / 4); 
                        spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_DojoVictoryShield, v2CenterScreen,
                            new Rectangle(iFrame * 71, 0, 71, 107), Color.White * delRender.fAlpha, 0f, new Vector2(36, 80), 1f, SpriteEffects.None, 0f);
                        // The victory line and text sit 4 pixels above the positions the defeat
                        // screen uses.
                        Vector2 v2TextPos = v2CenterScreen + new Vector2(0, -4);
                        {
                            int iShatterPoint = 34;
                            if (iGUICounter >= iShatterPoint)
                            {
                                float fPortion = (float)System.Math.Min(1, (iGUICounter - iShatterPoint) / 4f);
                                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_DojoLine, v2TextPos,
                                    new Rectangle(0, 0, (int)(136 * fPortion), 11), Color.White * delRender.fAlpha, 0f, new Vector2(68, 6), 1f, SpriteEffects.None, 0f);
                                // Confetti bursts once, on the frame the counter equals 34: two
                                // rings of 30 pieces, each spread around the circle by
                                // RandomizeRadianFromPartOfCircle.
                                if (iGUICounter == iShatterPoint)
                                {
                                    // The burst starts at the camera's top-left plus (320, 168),
                                    // 12 pixels above screen centre.
                                    Vector2 v2Forward = new Vector2(320, 168);
                                    int iNumOfStars = 30;
                                    for (int i = 0; i < iNumOfStars; i++)
                                    {
                                        Vector2 v2Dir = Utility.RadiansToVector2(Utility.RandomizeRadianFromPartOfCircle(iNumOfStars, i, CAS.RandomInVisual));
                                        // First ring: speeds of 5 to 6.5 with 0.915 damping; its
                                        // render components are taken off their world registration
                                        // and registered on the absolute GUI layer.
                                        _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(CAS.Camera.v2TopLeft + v2Forward, SortedAnimated.SortedAnimatedEffects.Confetti01,
                                            v2Dir * (5f + (float)(1.5 * CAS.RandomInVisual.NextDouble())), 70, 22, 0.915f, RenderMaster.SubRenderLayer.AboveAll));
                                        xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                                        xEffect.xRenderComponent.Unregister();
                                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xEffect.xRenderComponent, true);
                                    }
                                    for (int i = 0; i < iNumOfStars; i++)
                                    {
                                        Vector2 v2Dir = Utility.RadiansToVector2(Utility.RandomizeRadianFromPartOfCircle(iNumOfStars, i, CAS.RandomInVisual));
                                        // Second ring: speeds of 4 to 5 with 0.945 damping,
                                        // keeping the registration AddEffect gave it.
                                        _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(CAS.Camera.v2TopLeft + v2Forward, SortedAnimated.SortedAnimatedEffects.Confetti01,
                                            v2Dir * (4f + (float)(1f * CAS.RandomInVisual.NextDouble())), 70, 22, 0.945f, RenderMaster.SubRenderLayer.AboveAll));
                                        xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                                    }

                                }
                            }
                        }
                        {
                            int iComeyBackPoint = 40;
                            if (iGUICounter >= iComeyBackPoint)
                            {
                                float fComePortion = 4f;
                                // The victory text repeats the defeat timings: white silhouette
                                // from 40 to 43, then afterglow fading to 0 by 48.
                                float fBackPortion = (float)System.Math.Min(1, (iGUICounter - iComeyBackPoint) / fComePortion);
                                float fAfterglowPortion = 1f;
                                float fScale = 1f + 0.3f * fAfterglowPortion;
                                if (fBackPortion < 1f)
                                {
                                    spriteBatch.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsWhite"].xEffect);
                                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_Dojo_Victory, v2TextPos, null, Color.White * fAfterglowPortion * fBackPortion, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_Dojo_Victory), fScale, SpriteEffects.None, 0f);
                                    spriteBatch.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                                }
                                else
                                {
                                    fAfterglowPortion = (float)MathHelper.Max(0f, 1f - ((iGUICounter - iComeyBackPoint - fComePortion) / 4f));
                                    fScale = 1f + 0.3f * fAfterglowPortion;
                                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_Dojo_Victory, v2TextPos, null, Color.White * delRender.fAlpha, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_Dojo_Victory), fScale, SpriteEffects.None, 0f);
                                    if (fAfterglowPortion > 0)
                                    {
                                        spriteBatch.End();
                                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsWhite"].xEffect);
                                        spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_Dojo_Victory, v2TextPos, null, Color.White * fAfterglowPortion * fBackPortion, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_Dojo_Victory), fScale, SpriteEffects.None, 0f);
                                        spriteBatch.End();
                                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                                    }
                                }
                            }
                        }
                    } 
                }
            }

            /// <summary>
            /// Writes the player number, then a one-byte code. Each client reads both in
            /// OnAdvancedNetworkMessage, where codes 2 to 7 map to hit feedback, defeat and
            /// victory; clients whose local player has another number stop after the first byte.
            /// </summary>
            public void SendSimpleMessageToClient(byte byInstruction)
            {
                OutMessage msg = xBagman.CreateMessage(false);
                msg.Write(byPlayerNumber);
                msg.Write(byInstruction);
                xBagman.SendMessage(msg);
            }

            /// <summary>
            /// Subscribed to the player's HitByAttack on the server by SetupChallenge. A hit that
            /// is unshielded, or lands while the shield is broken, starts the defeat delay and
            /// picks at most one feedback message. A shielded hit in perfect stance is a perfect
            /// guard, which may advance SmashieBashie or TaiMing or earn praise. Feedback is shown
            /// directly for the local player and sent as a code to a remote one.
            /// </summary>
            public void OnHitByAttack(PlayerEntity xPlayerEntity, AttackCollisionData xAtColData, AttackPhase xAtPhase, EventArgs e)
            {
                if (!bInChallenge)
                {
                    return;
                }
                // Non-damaging attacks never count, even when unshielded.
                if (xAtPhase.xStats.bNonDamaging)
                {
                    return;
                }
                int iMaxPlusDamageAmount = 0x14;
                if (!xAtColData.bShielded || xPlayerEntity.xBaseStats.bShieldBreak)
                {
                    // The delay starts only when idle, so further hits do not restart the 19
                    // updates before the loss is applied.
                    if (iDefeatCounter <= 0)
                    {
                        iDefeatCounter = 1;
                    }
                    // Feedback order: attacks that ignore shields or crush perfect guard come
                    // first (code 5), then a broken shield without perfect stance (too early, code
                    // 2), then a hit taken while neither shielded nor holding shield (possibly too
                    // late, code 3).
                    if (xAtPhase.xStats.bIgnoreShield || xAtPhase.xStats.enShieldCrush == AttackStats.ShieldCrush.AllIncludingPerfectGuard)
                    {
                        if (xPlayerEntity == CAS.LocalPlayer.xEntity)
                        {
                            ShowHelpfulBubble("MasterJiCannotBePerfectGuarded01", 150);
                            CAS.Camera.SetShake(iMaxPlusDamageAmount);
                        }
                        else
                        { 
                            SendSimpleMessageToClient(5);
                        }
                    }
                    else if (xPlayerEntity.xBaseStats.bShieldBreak && !xPlayerEntity.xBaseStats.bPerfectStance)
                    {
                        if (xPlayerEntity == CAS.LocalPlayer.xEntity)
                        { 
                            int iChit = CAS.RandomInVisual.Next(3) + 1;
                            ShowHelpfulBubble("MasterJiTooEarly0" + iChit, 150);
                            CAS.Camera.SetShake(iMaxPlusDamageAmount);
                        }
                        else
                        {
                            SendSimpleMessageToClient(2);
                        }
                    }
                    else if (!xAtColData.bShielded && !xPlayerEntity.Owner.xInputHelper.Shield.bDown)
                    {
                        if (xPlayerEntity == CAS.LocalPlayer.xEntity)
                        { 
                            CAS.Camera.SetShake(iMaxPlusDamageAmount);
                            iPossiblyTooLate = 15;
                        }
                        else
                        { 
                            SendSimpleMessageToClient(3);
                        }
                    }
                }
                else
                {
                    // Reached for shielded hits with the shield intact; only perfect stance counts
                    // as a perfect guard here.
                    if (xAtColData.bShielded && xPlayerEntity.xBaseStats.bPerfectStance)
                    {
                        // A perfect guard makes every Autumn hydra stop constant breathing and use
                        // only head butts.
                        foreach (Enemy ene in lxEnemies)
                        {
                            if (ene.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn)
                            {
                                (ene.xBehaviour as SoloHydraAI).bAlwaysBreath = false;
                                (ene.xBehaviour as SoloHydraAI).bOnlyHeadButts = true;
                            }
                        }
                        if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.SmashieBashie)
                        {
                            // In SmashieBashie state 1 a perfect guard shows the tip bubble and
                            // returns before praise is considered.
                            if (iState == 1)
                            {
                                DoSpecialStuff(1);
                                return;
                            }
                        }
                        if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.TaiMing)
                        {
                            // In TaiMing state 3 a perfect guard ends the tail phase and moves to
                            // state 4, where the elite Echo spawns 40 frames later.
                            if (iState == 3)
                            {
                                iState = 4;
                                iChallengeCounter = 0;
                                return;
                            }
                        }
                        // Praise needs bAllowPraiseBubbles and an expired cooldown here on the
                        // server; TryPraiseBubble checks again on the receiving machine.
                        if (bAllowPraiseBubbles && iPraiseBubbleCooldown <= 0)
                        {
                            if (xPlayerEntity == CAS.LocalPlayer.xEntity)
                            {
                                TryPraiseBubble();
                            }
                            else
                            {
                                SendSimpleMessageToClient(4);
                            }                            
                        }
                    }
                }
            }

            /// <summary>
            /// Shows one of five approval lines (Next(5) + 1 gives 1 to 5), only on the machine
            /// whose local player owns this instance and not while a helpful bubble is open. The
            /// 120-frame cooldown is also passed in the position ShowHelpfulBubble uses for show
            /// time.
            /// </summary>
            public void TryPraiseBubble()
            {
                if (bAllowPraiseBubbles && iPraiseBubbleCooldown <= 0 && iInHelpfulBubble <= 0 && byPlayerNumber == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                {
                    iPraiseBubbleCooldown = 120;
                    int iChit = CAS.RandomInVisual.Next(5) + 1;
                    Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiGenericApproval0" + iChit,
                        true, 120, iPraiseBubbleCooldown, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
                }
            }

            /// <summary>
            /// Shows a hint next to the NPC unless one is already open. iInHelpfulBubble takes the
            /// show time, for example 150, and Update counts it down, so further calls within those
            /// 150 frames are dropped and praise is held back.
            /// </summary>
            public void ShowHelpfulBubble(string sTextID, int iShowFor)
            {
                if (iInHelpfulBubble > 0)
                {
                    return;
                }
                bool bChatIsRightSide = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos.Y < 9200;
                Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, sTextID,
                    bChatIsRightSide, 120, iShowFor, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
                iInHelpfulBubble = iShowFor;
            }

            /// <summary>
            /// Reached from summon stage 2. A client only asks the server, sending tag 1 and the
            /// challenge byte, and waits at stage 2 for instruction 1. The server subscribes the
            /// hit handler, builds the challenge and, for any player other than 0, sends
            /// instruction 1 to that player's client.
            /// </summary>
            public void SetupChallenge()
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    OutMessage outMsg = xBagman.CreateMessage(false);
                    outMsg.Write((byte)1);
                    outMsg.Write((byte)enActiveChallenge);
                    xBagman.SendMessage(outMsg);
                }
                else
                {
                    PlayerView pv = Program.game._Player_GetPlayerViewByNumber(byPlayerNumber, true);
                    if (pv == null)
                    {
                        return;
                    }
                    // Removing before adding leaves exactly one subscription of this handler when
                    // a challenge is set up again after a retry.
                    pv.xEntity.HitByAttack -= OnHitByAttack;
                    pv.xEntity.HitByAttack += OnHitByAttack;
                    TrueSetupChallenge();
                    // Player 0 gets no reply because the server runs that instance itself.
                    if (byPlayerNumber != 0)
                    {
                        OutMessage outMsg = xBagman.CreateMessage(false);
                        outMsg.Write(byPlayerNumber);
                        outMsg.Write((byte)1);
                        xBagman.SendMessage(outMsg);
                    }
                }
            }

            /// <summary>
            /// Spawns a challenge enemy and adds it to lxEnemies so phase logic and clean-up see
            /// it. Every dojo enemy gets 10 HP, knockback resistance 10 and an ultimate guard that
            /// bDisableUltimateGuardOnPerfectGuard lets a perfect guard remove. FrostlingBoss gets
            /// 2500 HP instead, and callers may overwrite HP afterwards, as the elite Echo does
            /// with 500.
            /// </summary>
            public Enemy PrepareEnemy(EnemyCodex.EnemyTypes enType, Vector2 v2Pos, bool bElite = false)
            {
                Enemy.SpawnEffectType spawnType = Enemy.SpawnEffectType.HorizontalFold;
                // Pecko and the Autumn hydra fade in; every other type uses the horizontal fold.
                if (enType == EnemyCodex.EnemyTypes.Pecko || enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn)
                {
                    spawnType = Enemy.SpawnEffectType.FadeIn;
                }
                float[] afBehaviourParams;
                // LivingPuzzleBlock is the only type given a behaviour parameter, 1; the others
                // get an empty array.
                if (enType == EnemyCodex.EnemyTypes.LivingPuzzleBlock)
                {
                    afBehaviourParams = new float[] { 1f };
                }
                else
                {
                    afBehaviourParams = new float[0];
                }
                Enemy xEnemy = Program.game._EntityMaster_AddEnemy(enType, v2Pos, 1, 0, bElite, spawnType, afBehaviourParams);
                xEnemy.bExpAwarded = true;
                // Loot is disabled, so challenge kills drop nothing.
                xEnemy.bDropsAnyLoot = false;
                xEnemy.xBaseStats.iHP = xEnemy.xBaseStats.iBaseMaxHP = 10;
                xEnemy.xBaseStats.bUltimateGuard = true;
                xEnemy.xBaseStats.bDisableUltimateGuardOnPerfectGuard = true;
                xEnemy.xBaseStats.iKnockbackResistance = 10;
                if (enType == EnemyCodex.EnemyTypes.FrostlingBoss)
                {
                    xEnemy.xBaseStats.iHP = xEnemy.xBaseStats.iBaseMaxHP = 2500;
                }
                lxEnemies.Add(xEnemy);
                return xEnemy;
            }

            /// <summary>
            /// Pens the player in with four flat 10-pixel walls on layer 7, which
            /// TrueSetupChallenge adds to the player's collider mask. Around position (x, y) the
            /// walls span x+4 to x+14, x-14 to x-4, y-14 to y-4 and y+4 to y+14, leaving an 8×8
            /// gap. It must run after the player is moved into the arena.
            /// </summary>
            public void SetupEnclosedColliders(PlayerView x)
            {
                BoxCollider col = new BoxCollider(new Rectangle((int)x.xEntity.xTransform.v2Pos.X + 4, (int)x.xEntity.xTransform.v2Pos.Y - 15, 10, 30));
                col.bIsFlatCollider = true;
                col.ibitLayers = Utility.CreateIntMask(new int[] { 7 });
                lcolTemporary.Add(col);
                Program.game.xCollisionMaster.RegisterStaticCollider(col);
                col = new BoxCollider(new Rectangle((int)x.xEntity.xTransform.v2Pos.X - 14, (int)x.xEntity.xTransform.v2Pos.Y - 15, 10, 30));
                col.bIsFlatCollider = true;
                col.ibitLayers = Utility.CreateIntMask(new int[] { 7 });
                lcolTemporary.Add(col);
                Program.game.xCollisionMaster.RegisterStaticCollider(col);
                col = new BoxCollider(new Rectangle((int)x.xEntity.xTransform.v2Pos.X - 15, (int)x.xEntity.xTransform.v2Pos.Y - 14, 30, 10));
                col.bIsFlatCollider = true;
                col.ibitLayers = Utility.CreateIntMask(new int[] { 7 });
                lcolTemporary.Add(col);
                Program.game.xCollisionMaster.RegisterStaticCollider(col);
                col = new BoxCollider(new Rectangle((int)x.xEntity.xTransform.v2Pos.X - 15, (int)x.xEntity.xTransform.v2Pos.Y + 4, 30, 10));
                col.bIsFlatCollider = true;
                col.ibitLayers = Utility.CreateIntMask(new int[] { 7 });
                lcolTemporary.Add(col);
                Program.game.xCollisionMaster.RegisterStaticCollider(col);
            }

            /// <summary>
            /// Client side of instruction 1: the server has finished its setup, so the fade-in
            /// starts and the client runs its own TrueSetupChallenge, which equips, moves and shows
            /// lines but spawns no enemies because those steps check the role.
            /// </summary>
            public void ServerReadyConfirmation()
            {
                iSummonStage = 3;
                iFadeCounter = 0;
                bInChallenge = true;
                TrueSetupChallenge();
            }

            /// <summary>
            /// Per-frame driver. Order matters: abort checks, then bubble and hint timers, then the
            /// summon fade stages, which return before any fight logic. The fight itself (defeat
            /// delay, time limit, enemy pruning, UpdateChallenge) runs only on a non-client while
            /// bInChallenge is set.
            /// </summary>
            public void Update()
            {
                //Challenge
                if (!bInChallenge && iSummonStage <= 0)
                {
                    return;
                }
                // If the player has gone or a cutscene starts, the attempt is torn down at once
                // and both fields are reset, so the next Update returns at the first check.
                if (Program.game._Player_GetPlayerViewByNumber(byPlayerNumber, true) == null || Program.game.xCutsceneMaster.bInCutscene)
                {
                    TrueQuitChallenge();
                    iSummonStage = 0;
                    bInChallenge = false;
                    return;
                }
                if (iPraiseBubbleCooldown > 0)
                {
                    iPraiseBubbleCooldown--;
                }
                if (iInHelpfulBubble > 0)
                {
                    iInHelpfulBubble--;
                }
                // Within 15 frames after an unshielded hit, pressing shield is reported as too
                // late with one of three random lines, and the window closes. The check reads the
                // local game input.
                if (iPossiblyTooLate > 0)
                {
                    iPossiblyTooLate--;
                    if (Program.game.xInput_Game.Shield.bDown)
                    {
                        iPossiblyTooLate = 0;
                        int iChit = CAS.RandomInVisual.Next(3) + 1;
                        ShowHelpfulBubble("MasterJiTooLate0" + iChit, 150);
                    }
                }

                if (iSummonStage > 0)
                {
                    if (iSummonStage == 1)
                    {
                        // Stage 1 darkens the screen: alpha is counter / 29, reaching 1 at 29, and
                        // setup starts at 30. With bRestarting the counter steps by 2 and setup
                        // starts after 15 updates.
                        iFadeCounter++;
                        if (bRestarting)
                        {
                            iFadeCounter += 1;
                        }
                        rc.fAlpha = (float)iFadeCounter/ 29;
                        if (iFadeCounter >= 30)
                        {
                            // Stage 2 has no branch below; the instance waits until
                            // TrueSetupChallenge on the server or ServerReadyConfirmation on a
                            // client sets stage 3.
                            iSummonStage = 2;
                            SetupChallenge();
                        }                        
                    }
                    else if (iSummonStage == 3)
                    {
                        iFadeCounter++;
                        if (bRestarting)
                        {
                            iFadeCounter += 1;
                        }
                        // Stage 3 lightens over 30 frames; then the overlay is unregistered and
                        // the stage set to -1.
                        rc.fAlpha = (float)1f - (float)iFadeCounter / 30;
                        if (iFadeCounter >= 30)
                        {
                            iSummonStage = -1;
                            rc.Unregister();
                        }
                    }
                    // Quitting darkens over 20 frames at stage 10, with no restart speed-up, tears
                    // down at full dark, then lightens over 20 at stage 12. The equality test at
                    // 20 is also met with a step of 2, because counting starts at 0.
                    if (iSummonStage == 10)
                    {
                        iFadeCounter++;
                        rc.fAlpha = (float)iFadeCounter / 20;
                        if (iFadeCounter == 20)
                        {
                            iSummonStage = 12;
                            iFadeCounter = 0;
                            TrueQuitChallenge();
                        }
                    }
                    else if (iSummonStage == 12)
                    {
                        iFadeCounter++;
                        if (bRestarting)
                        {
                            iFadeCounter += 1;
                        }
                        rc.fAlpha = (float)1f - (float)iFadeCounter / 20;
                        if (iFadeCounter == 20)
                        {
                            iSummonStage = -1;
                            bInChallenge = false;
                            rc.Unregister();
                        }
                    }
                    // While any stage is active, no fight logic runs this frame.
                    return;
                }

                if (bInChallenge && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                { 
                    // A pending loss freezes everything else; 19 updates after the hit the loss is
                    // applied.
                    if (iDefeatCounter > 0)
                    {
                        iDefeatCounter++;
                        if (iDefeatCounter >= 20)
                        {
                            iDefeatCounter = 0;
                            DefeatedInChallenge();
                        }
                        return;
                    }

                    // The limit ends only on exactly 0, so with 20000 the loss comes on the
                    // 20000th fight update.
                    iTimer--;
                    if (iTimer == 0)
                    {
                        DefeatedInChallenge();
                        return;
                    }

                    for (int i = 0; i < lxEnemies.Count; i++)
                    {
                        if (lxEnemies[i].bDefeated || lxEnemies[i].xBaseStats.iHP <= 0)
                        {
                            // The index steps back after RemoveAt so the enemy shifted into this
                            // slot is not skipped.
                            lxEnemies.RemoveAt(i--);
                        }
                    }

                    UpdateChallenge();
                }
            }

            /// <summary>
            /// Builds an attempt on whichever machine runs it. It closes the result screen, resets
            /// fight fields, removes old pen walls, heals and protects the player and places them
            /// at arena (320, 309). On the local machine it also moves the camera and NPC and
            /// enters the arena's partition. It then clears leftover environment objects and spells
            /// and applies the challenge's loadout, line, time limit and first enemy, spawning only
            /// when not a client.
            /// </summary>
            public void TrueSetupChallenge()
            {
                delRender.Unregister();
                // If EnterChallenge has not made an overlay, an invisible 1×1 one is created so
                // the fade stages have something to animate.
                if (rc == null)
                {
                    rc = new OverlayRenderComponent(new Rectangle(0, 0, 1, 1), Color.Black * 0f);
                }
                Program.game.xRenderMaster.fDesaturatePostProcess = 1f;
                bInChallenge = true;
                // Stage 3 starts the fade-in at once; on the server this also ends the stage-2
                // wait.
                iSummonStage = 3;
                iFadeCounter = 0;
                bVictoryPrompt = false;
                byRetrySelection = 0;
                bAllowPraiseBubbles = true;
                foreach (Collider col in lcolTemporary)
                {
                    Program.game.xCollisionMaster.UnregisterStaticCollider(col);
                }
                lcolTemporary.Clear();
                PlayerView pvCurrentPlayer = Program.game._Player_GetPlayerViewByNumber(byPlayerNumber, true);
                if (pvCurrentPlayer == null)
                {
                    return;
                }
                // Layers 1 and 7 let the player collide with the pen walls SetupEnclosedColliders
                // puts on layer 7.
                pvCurrentPlayer.xEntity.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { 1, 7 }));
                // Each attempt starts with shield damage healed, shield break cleared, full HP, EP
                // refilled and death immunity, so losses come from the defeat logic rather than
                // from HP.
                pvCurrentPlayer.xEntity.xBaseStats.HealShieldDamage(1000f);
                pvCurrentPlayer.xEntity.xBaseStats.bShieldBreak = false;
                pvCurrentPlayer.xEntity.xBaseStats.iHP = pvCurrentPlayer.xEntity.xBaseStats.iMaxHP; //Though, this is really important - balance check must be updated.
                pvCurrentPlayer.xEntity.xBaseStats._ichkHPBalance = pvCurrentPlayer.xEntity.xBaseStats.iHP + pvCurrentPlayer.xEntity.xBaseStats._ichkHPBalanceRandomAdd;
                pvCurrentPlayer.xEntity.xBaseStats.AddEP(100000);
                pvCurrentPlayer.xEntity.xBaseStats.bDeathImmune = true;
                // The player stands at arena (320, 309); for player 0 that is (10320, 9309).
                pvCurrentPlayer.xEntity.xTransform.SetBoth(v2TopLeft + new Vector2(320, 309));
                if (pvCurrentPlayer == CAS.LocalPlayer)
                {
                    // The viewport centres on arena (320, 240) and the NPC moves to arena (320,
                    // 157), for example (10320, 9157) for player 0.
                    Program.game.xCamera.OverrideViewPort(v2TopLeft + new Vector2(320, 240));
                    //Dojo master
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.SetBoth(new Vector2(320, 157) + new Vector2(9000 + (byPlayerNumber + 1) * 1000, 9000));
                    (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou] as NPC).xRenderComponent.SwitchAnimation(2);
                
                    ArcadiaBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<ArcadiaBagman>();
                    xBagman.bInDojoPractice = true;
                    foreach (Level.LevelPartition llp in Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions)
                    {
                        if (llp.recPhysicalArea.Contains(new Point((int)pvCurrentPlayer.xEntity.xTransform.v2Pos.X, (int)pvCurrentPlayer.xEntity.xTransform.v2Pos.Y)))
                        {
                            Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = llp.recPhysicalArea;
                            Program.game._Level_EnterPartition(llp);
                            break;
                        }
                    }
                }
                {
                    // Covers the arena, 640×400 from its top-left; environment objects and spell
                    // instances left inside from an earlier attempt are flagged for destruction.
                    Rectangle recFreakin = new Rectangle(9000 + (byPlayerNumber + 1) * 1000, 9000, 640, 400); 
                    foreach (DynamicEnvironment dynEnv in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                    {
                        if (recFreakin.Contains(Utility.Vector2ToPoint(dynEnv.xTransform.v2Pos)))
                        {
                            dynEnv.bToBeDestroyed = true;
                        }
                    }
                    foreach (ISpellInstance spiIn in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                    {
                        if (recFreakin.Contains(Utility.Vector2ToPoint(spiIn.xTransform.v2Pos)))
                        {
                            spiIn.bToBeDestroyed = true;
                        }
                    }
                    // Phase and counter are reset before the challenge branch, which may override
                    // the counter, as DoubleBee does with -30.
                    iState = 0;
                    iChallengeCounter = 0;
                    #region TUTORIAL
                    if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.UltraBasic)
                    {
                        // The tutorial starts empty-handed with the crystal shield inside a pen, a
                        // 20000-frame limit and a pumpkin 100 units right that attacks after 80
                        // frames; praise is off.
                        bAllowPraiseBubbles = false;
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            // The NPC moves to arena (271, 279), beside the pen; at that height
                            // bubbles take the other side.
                            Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.SetBoth(new Vector2(271, 279) + new Vector2(9000 + (byPlayerNumber + 1) * 1000, 9000));
                            (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou] as NPC).xRenderComponent.SwitchAnimation(101);
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiBasicTutorial01",
                                true, 120, 180, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        }
                        SetupEnclosedColliders(pvCurrentPlayer);
                        iTimer = 20000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.WeaponHanded, pvCurrentPlayer, false);
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(100, 0));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 80;
                        }
                    }
                    #endregion
                    else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.PillarMountains)
                    {
                        // Fireball at level 5 in quickslot 1 and a 30000-frame limit; a green
                        // slime opens at arena (255, 281).
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiChallengeStarted01",
                                true, 120, 90, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        }
                        iTimer = 30000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        pvCurrentPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Fireball, 5);
                        Program.game._Spell_Equipped(SpellCodex.SpellTypes._Magic_Fire_Fireball, Equipment.EquipSlot.QuickSlot1, pvCurrentPlayer);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.GreenSlime, v2TopLeft + new Vector2(255, 281));
                        }
                    }
                    else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.DoubleBee)
                    {
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.SetBoth(new Vector2(271, 279) + new Vector2(9000 + (byPlayerNumber + 1) * 1000, 9000));
                            (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou] as NPC).xRenderComponent.SwitchAnimation(101);
                            // Below 100 losses the player gets the quick-turn tutorial line; once
                            // DoSpecialStuff(1) has set the count to 100, later attempts get the
                            // short start line.
                            if (iLossesInARow < 100)
                            {
                                Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiQuickTurnTutorial01",
                                    true, 120, 230, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                            }
                            else
                            {
                                Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiChallengeStarted01",
                                    true, 120, 80, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                            }
                        }
                        SetupEnclosedColliders(pvCurrentPlayer);
                        iTimer = 20000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        pvCurrentPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Ice_IceNova, 5);
                        Program.game._Spell_Equipped(SpellCodex.SpellTypes._Magic_Ice_IceNova, Equipment.EquipSlot.QuickSlot1, pvCurrentPlayer);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Bee, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(50, 0));
                            BeeAI xBee = (BeeAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                            // The slow variant gives the first bee 230 frames and starts the
                            // counter at -30, so state 0 spawns the second bee after 52 frames
                            // instead of 22.
                            if (iLossesInARow < 100)
                            {
                                xBee.iCountDownThenAttack = 230;
                                iChallengeCounter = -30;
                            }
                            else
                            { 
                                xBee.iCountDownThenAttack = 60;
                            }
                        }
                    }
                    else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.Evergrind)
                    {
                        // Branch weapon, Fireball 5 and 30000 frames; a Blomma opens at arena
                        // (390, 281).
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiChallengeStarted01",
                                true, 120, 90, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        }
                        iTimer = 30000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Misc_Branch, Equipment.EquipSlot.WeaponHanded, pvCurrentPlayer, false);
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        pvCurrentPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Fireball, 5);
                        Program.game._Spell_Equipped(SpellCodex.SpellTypes._Magic_Fire_Fireball, Equipment.EquipSlot.QuickSlot1, pvCurrentPlayer);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Blomma, v2TopLeft + new Vector2(390, 281));
                        }
                    }
                    else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.Halloween)
                    {
                        // Birch branch, Fireball 5 and 30000 frames; a Pumpkin opens at arena
                        // (241, 281).
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiChallengeStarted01",
                                true, 120, 90, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        }
                        iTimer = 30000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._TwoHanded_BirchBranch, Equipment.EquipSlot.WeaponHanded, pvCurrentPlayer, false);
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        pvCurrentPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Fireball, 5);
                        Program.game._Spell_Equipped(SpellCodex.SpellTypes._Magic_Fire_Fireball, Equipment.EquipSlot.QuickSlot1, pvCurrentPlayer);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Pumpkin, v2TopLeft + new Vector2(241, 281));
                        }
                    }
                    else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.Jacks)
                    {
                        // Empty-handed inside a pen; pumpkins will come from all four sides, the
                        // first 100 units right and attacking after 50 frames. Praise is off.
                        bAllowPraiseBubbles = false;
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiLanternJackChallenge01",
                                true, 120, 230, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        }
                        SetupEnclosedColliders(pvCurrentPlayer);
                        iTimer = 20000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.WeaponHanded, pvCurrentPlayer, false);
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(100, 0));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                    }
                    else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.FlyingFortress)
                    {
                        // Laser sword, no pen and 20000 frames; a BrawlerBot opens at arena (416,
                        // 284).
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiChallengeStarted01",
                                true, 120, 90, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        }
                        iTimer = 20000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._OneHanded_LaserSword, Equipment.EquipSlot.WeaponHanded, pvCurrentPlayer, false);
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.BrawlerBot, v2TopLeft + new Vector2(416, 284));
                        }
                    }
                    else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.Seasonne)
                    {
                        // Icicle and 20000 frames; a BlueSlime opens at arena (416, 254).
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiChallengeStarted01",
                                true, 120, 90, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        }
                        iTimer = 20000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._TwoHanded_Icicle, Equipment.EquipSlot.WeaponHanded, pvCurrentPlayer, false);
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.BlueSlime, v2TopLeft + new Vector2(416, 254));
                        }
                    }
                    else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.Marino)
                    {
                        // Empty-handed inside a pen. The Marino starts 114 units right, locked
                        // onto this player and already active; the win comes from surviving 300
                        // frames in UpdateChallenge.
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiMarinoChallengeStart01",
                                true, 120, 220, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        }
                        SetupEnclosedColliders(pvCurrentPlayer);
                        iTimer = 20000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.WeaponHanded, pvCurrentPlayer, false);
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Marino, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(114, 0));
                            xEnemy.xRenderComponent.SwitchAnimation(15);
                            MarinoOneAI xMari = xEnemy.xBehaviour as MarinoOneAI;
                            xMari.bDojoTrainingVersion = true;
                            xMari.xPlayerLockedOnto = pvCurrentPlayer.xEntity;
                            xMari.bActive = true;
                        }
                    }
                    else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.SmashieBashie)
                    {
                        // Wooden sword inside a pen; a dojo LivingPuzzleBlock starts 100 units
                        // right with its counter at 100.
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiChallengeStarted01",
                                true, 120, 90, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        }
                        SetupEnclosedColliders(pvCurrentPlayer);
                        iTimer = 20000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.WeaponHanded, pvCurrentPlayer, false);
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.LivingPuzzleBlock, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(100, 0), false);
                            LivingPuzzleBlockAI xBeh = xEnemy.xBehaviour as LivingPuzzleBlockAI;
                            xBeh.bDojoVersion = true;
                            xEnemy.xRenderComponent.SwitchAnimation(1);
                            xBeh.iCounter = 100;
                        }
                    }
                    else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.SeasonChange)
                    {
                        // Whip and Fireball 5; an elite Winter knight in its dojo version opens at
                        // arena (404, 302).
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiChallengeStarted01",
                                true, 120, 90, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        }
                        iTimer = 20000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._OneHanded_RedFlowerWhip, Equipment.EquipSlot.WeaponHanded, pvCurrentPlayer, false);
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        pvCurrentPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Fireball, 5);
                        Program.game._Spell_Equipped(SpellCodex.SpellTypes._Magic_Fire_Fireball, Equipment.EquipSlot.QuickSlot1, pvCurrentPlayer);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Winter, v2TopLeft + new Vector2(404, 302), true);
                            WinterKnightAI xWinter = xEnemy.xBehaviour as WinterKnightAI;
                            xWinter.bDojoVersion = true;
                        }
                    }
                    else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.MtBloom)
                    {
                        // Pickaxe with Spirit Slash 5 inside a pen; a shroom starts 55 units
                        // right.
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiChallengeStarted01",
                                true, 120, 220, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        }
                        SetupEnclosedColliders(pvCurrentPlayer);
                        iTimer = 20000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._OneHanded_Pickaxe, Equipment.EquipSlot.WeaponHanded, pvCurrentPlayer, false);
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        pvCurrentPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash, 5);
                        Program.game._Spell_Equipped(SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash, Equipment.EquipSlot.QuickSlot1, pvCurrentPlayer);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.MtBloom_Shroom, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(55, 0));
                            xEnemy.xRenderComponent.SwitchAnimation(3);
                        }
                    }
                    else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.TaiMing)
                    {
                        // Bamboo sword and Spirit Slash 5; a worm 55 right and 50 up and a
                        // sleeping statue 55 left and 50 down open the fight, both in dojo
                        // versions.
                        pvCurrentPlayer.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        if (pvCurrentPlayer == CAS.LocalPlayer)
                        {
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiChallengeStarted01",
                                true, 120, 220, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                        }
                        iTimer = 20000;
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._OneHanded_BambooSword, Equipment.EquipSlot.WeaponHanded, pvCurrentPlayer, false);
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._Shield_SuperCrystal, Equipment.EquipSlot.OffHanded, pvCurrentPlayer, false);
                        pvCurrentPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash, 5);
                        Program.game._Spell_Equipped(SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash, Equipment.EquipSlot.QuickSlot1, pvCurrentPlayer);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.TimeTemple_Worm, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(55, -50));
                            xEnemy.xBehaviour.bDojoVersion = true;
                            xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.TimeTemple_Statue, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-55, 50));
                            xEnemy.xBehaviour.bDojoVersion = true;
                            (xEnemy.xBehaviour as BasicStatueAI).enCurrentAction = BasicStatueAI.Action.Sleeping_WaitingForProximity;
                        }
                    }
                }
            }

            /// <summary>
            /// Server-side phase logic, one branch per challenge. Most phases wait until lxEnemies
            /// is empty, count 40 frames, then reset the counter, advance iState and spawn the next
            /// wave; the last phase calls ChallengeVictory once the list empties. pvCurrentPlayer
            /// is not null here because Update returns earlier when it is.
            /// </summary>
            public void UpdateChallenge()
            {
                PlayerView pvCurrentPlayer = Program.game._Player_GetPlayerViewByNumber(byPlayerNumber, true);

                #region TUTORIAL
                if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.UltraBasic)
                {
                    // Three waves: the opening pumpkin, then a bee with the stick equipped, then a
                    // bee with only Fireball. Each DoSpecialStuff call also reaches a remote
                    // client.
                    if (iState == 0)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 1;
                                DoSpecialStuff(1);
                                iChallengeCounter = 0;
                                // The bee spawns 50 units right in animation 3 and attacks after
                                // 180 frames.
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Bee, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(50, 0));
                                BeeAI xBee = (BeeAI)xEnemy.xBehaviour;
                                xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                                xBee.iCountDownThenAttack = 180;
                            }
                        }
                    }
                    else if (iState == 1)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 2;
                                DoSpecialStuff(2);
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Bee, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(50, 0));
                                BeeAI xBee = (BeeAI)xEnemy.xBehaviour;
                                xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                                xBee.iCountDownThenAttack = 180;
                            }
                        }
                    }
                    else if (iState == 2)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            ChallengeVictory();
                        }
                    }
                }
                #endregion
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.PillarMountains)
                {
                    // A Rabbi, a bee and a second Rabbi each come 40 frames after the field is
                    // clear. State 3 does not wait for kills and adds a final bee 120 frames
                    // later, so the last Rabbi and that bee can be on the field together.
                    if (iState == 0)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 1;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Rabbi, v2TopLeft + new Vector2(367, 302));
                            }
                        }
                    }
                    else if (iState == 1)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 2;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Bee, v2TopLeft + new Vector2(401, 310));
                            }
                        }
                    }
                    else if (iState == 2)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 3;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Rabbi, v2TopLeft + new Vector2(401, 310));
                            }
                        }
                    }
                    else if (iState == 3)
                    {
                        iChallengeCounter++;
                        if (iChallengeCounter == 120)
                        {                            
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Bee, v2TopLeft + new Vector2(347 + 13, 310 - 14));
                            iState = 4;
                            iChallengeCounter = 0;
                        }
                    }
                    else if (iState == 4)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            ChallengeVictory();
                        }
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.DoubleBee)
                {
                    // Bees alternate sides: left after 22 frames (52 on a slow first attempt),
                    // right once clear, left 20 frames later, right once clear, left 12 frames
                    // later. Left bees use animation 1 and right bees animation 3.
                    if (iState == 0)
                    {
                        iChallengeCounter++;
                        if (iChallengeCounter == 22)
                        {
                            iState = 1;
                            iChallengeCounter = 0;
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Bee, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-50, 0));
                            BeeAI xBee = (BeeAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            if (iLossesInARow < 100)
                            {
                                xBee.iCountDownThenAttack = 200;
                            }
                            else
                            { 
                                xBee.iCountDownThenAttack = 60;
                            }
                        }
                    }
                    else if (iState == 1)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 2;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Bee, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(50, 0));
                                BeeAI xBee = (BeeAI)xEnemy.xBehaviour;
                                xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                                xBee.iCountDownThenAttack = 60;
                                // DoSpecialStuff(1) sets the loss count to 100 and shows the
                                // faster line, so any retry skips the slow start.
                                DoSpecialStuff(1);
                            }
                        }
                    }
                    else if (iState == 2)
                    {
                        iChallengeCounter++;
                        if (iChallengeCounter == 20)
                        {
                            iState = 3;
                            iChallengeCounter = 0;
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Bee, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-50, 0));
                            BeeAI xBee = (BeeAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            xBee.iCountDownThenAttack = 60;
                        }
                    }
                    else if (iState == 3)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 4;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Bee, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(50, 0));
                                BeeAI xBee = (BeeAI)xEnemy.xBehaviour;
                                xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                                xBee.iCountDownThenAttack = 60;
                                DoSpecialStuff(2);
                            }
                        }
                    }
                    else if (iState == 4)
                    {
                        iChallengeCounter++;
                        if (iChallengeCounter == 12)
                        {
                            iState = 5;
                            iChallengeCounter = 0;
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Bee, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-50, 0));
                            BeeAI xBee = (BeeAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            xBee.iCountDownThenAttack = 60;
                        }
                    }
                    else if (iState == 5)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            ChallengeVictory();
                        }
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.Evergrind)
                {
                    // Waves: a boar that never charges, a boar that only charges, a white rabbit,
                    // then a hammer-only PapaSlime with its HP bar hidden.
                    if (iState == 0)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 1;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Boar, v2TopLeft + new Vector2(273, 289));
                                BoarAI xBoar = xEnemy.xBehaviour as BoarAI;
                                xBoar.bNeverCharge = true;
                            }
                        }
                    }
                    // This is a separate if, so state 1 is also checked in the frame state 0
                    // spawns the first boar; that boar keeps the list non-empty, so nothing more
                    // happens.
                    if (iState == 1)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 2;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Boar, v2TopLeft + new Vector2(273, 340));
                                BoarAI xBoar = xEnemy.xBehaviour as BoarAI;
                                xBoar.bOnlyCharge = true;
                            }
                        }
                    }
                    else if (iState == 2)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 3;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.RabbyWhite, v2TopLeft + new Vector2(250, 310));
                            }
                        }
                    }
                    else if (iState == 3)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 4;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PapaSlime, v2TopLeft + new Vector2(321, 254));
                                PapaSlime xPapa = xEnemy.xBehaviour as PapaSlime;
                                xPapa.bHammerOnly = true;
                                xPapa.recHomeRectangle = new Rectangle(173, 250, 294, 175);
                                xPapa.bActive = true;
                                (xEnemy as Boss).xHPRenderComponent.fAlpha = 0f;
                            }
                        }
                    }
                    else if (iState == 4)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            ChallengeVictory();
                        }
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.Halloween)
                {
                    // Waves 40 clear frames apart: a Scarecrow, a PyroPumpkin, a Halloweed, then a
                    // Scarecrow and PyroPumpkin together; victory when both are gone.
                    if (iState == 0)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 1;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Scarecrow, v2TopLeft + new Vector2(243, 320));
                            }
                        }                        
                    }
                    else if (iState == 1)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 2;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, v2TopLeft + new Vector2(347, 318));
                            }
                        }
                    }
                    else if (iState == 2)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 3;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Halloweed, v2TopLeft + new Vector2(321, 254));
                            }
                        }
                    }
                    else if (iState == 3)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 4;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Scarecrow, v2TopLeft + new Vector2(440, 254));
                                Enemy xEnemy2 = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, v2TopLeft + new Vector2(240, 254));
                            }
                        }
                    }
                    else if (iState == 4)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            ChallengeVictory();
                        }
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.Jacks)
                {
                    // States 0 and 1 each add a second pumpkin 30 frames in, using the capped
                    // first increment; once both are gone the empty-list increment carries the
                    // counter to 90 and the next wave begins.
                    if (iState == 0)
                    {
                        if (iChallengeCounter <= 31)
                            iChallengeCounter++;
                        if (iChallengeCounter == 30)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-100, 5));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 90)
                            {
                                iState = 1;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(5, -75));
                                JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                                xEnemy.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                                xLantern.iCountDownThenAttack = 50;
                            }
                        }
                    }
                    else if (iState == 1)
                    {
                        if (iChallengeCounter <= 31)
                            iChallengeCounter++;
                        if (iChallengeCounter == 30)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-5, 75));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 90)
                            {
                                iState = 2;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-75, 5));
                                JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                                xEnemy.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                                xLantern.iCountDownThenAttack = 50;
                                // DoSpecialStuff(1) shows the second Jacks line as the final wave
                                // starts.
                                DoSpecialStuff(1);
                            }
                        }
                    }
                    else if (iState == 2)
                    {
                        // Final wave: after the left pumpkin from the transition, more come from
                        // below at 25, from the right at 50 and from above at 75; victory follows
                        // once the list is empty.
                        if (iChallengeCounter <= 100)
                            iChallengeCounter++;
                        if (iChallengeCounter == 25)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(0, 75));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 50)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(75, 0));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 75)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -75));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (lxEnemies.Count == 0)
                        {
                            ChallengeVictory();
                        }
                    }
                    else if (iState == 3)
                    {
                        if (iChallengeCounter <= 200)
                            iChallengeCounter++;
                        if (iChallengeCounter == 25)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-75, 0));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 50)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -75));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 75)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(75, 0));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 100)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -75));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 115)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-75, 0));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 130)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(75, 0));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (lxEnemies.Count == 0)
                        {
                            ChallengeVictory();
                        }
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.FlyingFortress)
                {
                    // Waves: a dojo Pecko, a Wisp, then an active dojo PhaseMan at arena (320,
                    // 227); victory once it is gone.
                    if (iState == 0)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 1;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Pecko, v2TopLeft + new Vector2(273, 289));
                                (xEnemy.xBehaviour as BirdieAI).bDojoVersion = true;
                            }
                        }
                    }
                    else if (iState == 1)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 2;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Wisp, v2TopLeft + new Vector2(347, 318));
                            }
                        }
                    }
                    else if (iState == 2)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            // The PhaseMan waits 60 clear frames instead of 40.
                            if (iChallengeCounter == 60)
                            {
                                iState = 3;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PhaseMan, v2TopLeft + new Vector2(320, 254 - 27));
                                PhasemanAI xPhaseMan = xEnemy.xBehaviour as PhasemanAI;
                                xPhaseMan.bDojoVersion = true;
                                xPhaseMan.bActive = true;
                            }
                        }
                    }
                    else if (iState == 3)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            ChallengeVictory();
                        }
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.Seasonne)
                {
                    // Waves: a FrostlingScoundrel, then a FrostlingRogue, then two timed rogues,
                    // then a Yeti.
                    if (iState == 0)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 1;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.FrostlingScoundrel, v2TopLeft + new Vector2(273, 289));
                            }
                        }
                    }
                    else if (iState == 1)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 2;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, v2TopLeft + new Vector2(265, 254 + 18));
                                xEnemy.xRenderComponent.SwitchAnimation(2);
                            }
                        }
                    }
                    else if (iState == 2)
                    {
                        // Two more rogues arrive at 90 and 180 regardless of kills. The first
                        // increment stops at 181, after which only the empty-list increment runs,
                        // so the Yeti comes 39 clear frames later at 220.
                        if (iChallengeCounter <= 180)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 90)
                            {
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, v2TopLeft + new Vector2(395, 254 + 46));
                                xEnemy.xRenderComponent.SwitchAnimation(2);
                            }
                            if (iChallengeCounter == 180)
                            {
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.FrostlingRogue, v2TopLeft + new Vector2(235, 272));
                                xEnemy.xRenderComponent.SwitchAnimation(2);
                            }
                        }
                        if (lxEnemies.Count == 0 && iChallengeCounter >= 180)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 220)
                            {
                                iState = 3;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.Yeti, v2TopLeft + new Vector2(347, 318));
                                YetiAI xYeti = xEnemy.xBehaviour as YetiAI;
                                // The Yeti has breath attacks disabled and is the last enemy.
                                xYeti.bNoBreathAttacks = true;
                            }
                        }
                    }
                    else if (iState == 3)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            ChallengeVictory();
                        }
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.Marino)
                {
                    // Survival only: victory after 300 fight frames, whatever the enemy list
                    // holds.
                    if (iState == 0)
                    {
                        iChallengeCounter++;
                        if (iChallengeCounter == 300)
                        {
                            ChallengeVictory();
                        }
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.SmashieBashie)
                {
                    // Once the puzzle block is gone the boss spawns 2 frames later, with 2500 HP
                    // from PrepareEnemy, active and locked onto this player.
                    if (iState == 0)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 2)
                            {
                                iState = 1;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.FrostlingBoss, v2TopLeft + new Vector2(194, 254 + 32));
                                xEnemy.xRenderComponent.SwitchAnimation(2);
                                FrostlingBossAI xBoss = xEnemy.xBehaviour as FrostlingBossAI;
                                xBoss.xPlayerLockedOnto = pvCurrentPlayer.xEntity;
                                xBoss.bActive = true;
                                xBoss.bDojoVersion = true;
                            }
                        }
                    }
                    else if (iState == 1)
                    {
                        // During state 1 a perfect guard also triggers the tip in OnHitByAttack;
                        // victory comes 40 frames after the boss is gone.
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                ChallengeVictory();
                            }
                        }
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.SeasonChange)
                {
                    // An elite Autumn knight, an elite Summer knight and an Autumn mage come in
                    // turn; state 3 then calls DoSpecialStuff(1), which adds the hydra to
                    // lxEnemies, and state 4 waits for it.
                    if (iState == 0)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 1;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, v2TopLeft + new Vector2(205, 254 + 46), true);
                                AutumnKnightAI xKnight = xEnemy.xBehaviour as AutumnKnightAI;
                                xKnight.bDojoVersion = true;
                            }
                        }
                    }
                    else if (iState == 1)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 2;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Summer, v2TopLeft + new Vector2(423, 290), true);
                                SummerKnightAI xKnight = xEnemy.xBehaviour as SummerKnightAI;
                                xKnight.bDojoVersion = true;
                            }
                        }
                    }
                    else if (iState == 2)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 3;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.SeasonMage_Autumn, v2TopLeft + new Vector2(205, 254 + 46));
                            }
                        }
                    }
                    else if (iState == 3)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 4;
                                iChallengeCounter = 0;
                                DoSpecialStuff(1);
                            }
                        }
                    }
                    else if (iState == 4)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            ChallengeVictory();
                        }
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.MtBloom)
                {
                    // One scripted wave, all 55 units from the player: shroom left at 25, shroom
                    // right at 95, shroom left at 165, beetle right and 20 up at 235, fire shroom
                    // right at 305, beetle left at 375. The first increment stops above 550;
                    // victory comes at 555 through the empty-list increment.
                    if (iState == 0)
                    {
                        if (iChallengeCounter <= 25 + 350 + 175)
                            iChallengeCounter++;
                        int iPeriod = 70;
                        int iSpawnDistance = 55;
                        if (iChallengeCounter == 25)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.MtBloom_Shroom, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-iSpawnDistance, 0));
                            xEnemy.xRenderComponent.SwitchAnimation(1);
                        }
                        if (iChallengeCounter == 25 + iPeriod)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.MtBloom_Shroom, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(iSpawnDistance, 0));
                        }
                        if (iChallengeCounter == 25 + iPeriod * 2)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.MtBloom_Shroom, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-iSpawnDistance, 0));
                            xEnemy.xRenderComponent.SwitchAnimation(1);
                        }
                        if (iChallengeCounter == 25 + iPeriod * 3)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(iSpawnDistance, -20));
                            xEnemy.xRenderComponent.SwitchAnimation(1);
                            CrystalBeetleAI xCrystal = xEnemy.xBehaviour as CrystalBeetleAI;
                            xCrystal.bDojoVersion = true;
                        }
                        if (iChallengeCounter == 25 + iPeriod * 5)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-iSpawnDistance, -20));
                            xEnemy.xRenderComponent.SwitchAnimation(1);
                            CrystalBeetleAI xCrystal = xEnemy.xBehaviour as CrystalBeetleAI;
                            xCrystal.bDojoVersion = true;
                        }
                        if (iChallengeCounter == 25 + iPeriod * 4)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.MtBloom_FireShroom, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(iSpawnDistance, 0));
                            xEnemy.xRenderComponent.SwitchAnimation(1);
                        }
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 25 + 350 + 180)
                            {
                                ChallengeVictory();
                            }
                        }
                    }
                    else if (iState == 1)
                    {
                        if (iChallengeCounter <= 31)
                            iChallengeCounter++;
                        if (iChallengeCounter == 30)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-5, 75));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 90)
                            {
                                iState = 2;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-75, 5));
                                JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                                xEnemy.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                                xLantern.iCountDownThenAttack = 50;
                                DoSpecialStuff(1);
                            }
                        }
                    }
                    else if (iState == 2)
                    {
                        if (iChallengeCounter <= 100)
                            iChallengeCounter++;
                        if (iChallengeCounter == 25)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(0, 75));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 50)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(75, 0));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 75)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -75));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (lxEnemies.Count == 0)
                        {
                            ChallengeVictory();
                        }
                    }
                    else if (iState == 3)
                    {
                        if (iChallengeCounter <= 200)
                            iChallengeCounter++;
                        if (iChallengeCounter == 25)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-75, 0));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 50)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -75));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 75)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(75, 0));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 100)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -75));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 115)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-75, 0));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (iChallengeCounter == 130)
                        {
                            Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(75, 0));
                            JackLanternAI xLantern = (JackLanternAI)xEnemy.xBehaviour;
                            xEnemy.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                            xLantern.iCountDownThenAttack = 50;
                        }
                        if (lxEnemies.Count == 0)
                        {
                            ChallengeVictory();
                        }
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.TaiMing)
                {
                    // The opening worm and statue must be gone first; then an aggressive monkey,
                    // an Echo, and a 10-frame gap before the tail phase.
                    if (iState == 0)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 1;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.TimeTemple_Monkey, v2TopLeft + new Vector2(205, 254 + 46));
                                MonkeyAI xMonkey = xEnemy.xBehaviour as MonkeyAI;
                                xMonkey.bAggro = true;
                            }
                        }
                    }
                    else if (iState == 1)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                iState = 2;
                                iChallengeCounter = 0;
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.TimeTemple_Echo, v2TopLeft + new Vector2(389, 328));
                            }
                        }
                    }
                    else if (iState == 2)
                    {
                        if (lxEnemies.Count == 0)
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 10)
                            {
                                iState = 3;
                                iChallengeCounter = 0;
                            }
                        }
                    }
                    else if (iState == 3)
                    {
                        iChallengeCounter++;
                        // Tails fire when the counter modulo 180 is 20, so at 20, 200, 380 and
                        // onward, until a perfect guard moves the phase to 4.
                        if (iChallengeCounter % (180) == 20)
                        {
                            Vector2 v2Origin = pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(50, 0);
                            // If the spot 50 units right of the player hits static geometry, the
                            // tail spawns 50 units left instead.
                            if (Program.game._CollisionMaster_CheckVsStatic(v2Origin, 20, 1))
                            {
                                v2Origin = pvCurrentPlayer.xEntity.xTransform.v2Pos + new Vector2(-50, 0);
                            }
                            // The tail faces from its spawn point towards the player, rounded to
                            // the nearest animation direction, and takes the next ID from iIDPool.
                            xBagman.SpawnTail(ISpellInstance.iIDPool++, v2Origin, Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(pvCurrentPlayer.xEntity.xTransform.v2Pos - v2Origin)), pvCurrentPlayer.xEntity);
                        }
                    }
                    else if (iState == 4)
                    {
                        // The elite Echo arrives 40 frames into state 4 with 500 HP and a home
                        // area from arena (140, 211) to (507, 413).
                        if (iChallengeCounter < 40)
                        { 
                            iChallengeCounter++;
                            if (iChallengeCounter == 40)
                            {
                                Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.TimeTemple_Echo, v2TopLeft + new Vector2(423, 290), true);
                                EchoOfMadnessAI xBrave = xEnemy.xBehaviour as EchoOfMadnessAI;
                                xBrave.bDojoVersion_Elite = true;
                                xEnemy.xBaseStats.iHP = xEnemy.xBaseStats.iBaseMaxHP = 500;
                                xBrave.recHomeRectangle = new Rectangle((int)v2TopLeft.X + 140, (int)v2TopLeft.Y + 211, 367, 202);
                            }
                        }
                        // Victory follows 30 frames after the Echo is gone, as the counter runs
                        // from 40 to 70.
                        if (lxEnemies.Count == 0 && (iChallengeCounter >= 40))
                        {
                            iChallengeCounter++;
                            if (iChallengeCounter == 70)
                            {
                                ChallengeVictory();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Applies a scripted change for the active challenge: loadout swaps and lines for
            /// UltraBasic, the fast-variant flag for DoubleBee, tips for Jacks and SmashieBashie,
            /// and the hydra for SeasonChange. The server forwards the change byte to a remote
            /// player's client as instruction 0, and the client runs this method as well, so the
            /// effects happen on both machines.
            /// </summary>
            public void DoSpecialStuff(byte byChange)
            {
                PlayerView pvCurrentPlayer = Program.game._Player_GetPlayerViewByNumber(byPlayerNumber, true);
                if (pvCurrentPlayer == null)
                {
                    return;
                }
                if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.UltraBasic)
                {
                    if (byChange == 1)
                    {
                        Program.game._Item_Equipped(ItemCodex.ItemTypes._TwoHanded_Stick, pvCurrentPlayer, false);
                        Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiBasicTutorial02",
                                true, 120, 180, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                    }
                    else if (byChange == 2)
                    {
                        Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.WeaponHanded, pvCurrentPlayer, false);
                        pvCurrentPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Fireball, 5);
                        Program.game._Spell_Equipped(SpellCodex.SpellTypes._Magic_Fire_Fireball, Equipment.EquipSlot.QuickSlot1, pvCurrentPlayer);
                        Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiBasicTutorial03",
                                true, 120, 180, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.DoubleBee)
                {
                    if (byChange == 1)
                    {
                        // 100 is the threshold TrueSetupChallenge and UpdateChallenge check; it
                        // holds until EnterChallenge resets the count.
                        iLossesInARow = 100;
                        Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiFasterThisTime01",
                                true, 120, 120, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                    }
                    else if (byChange == 2)
                    {
                        Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiFasterThisTime02",
                                true, 120, 120, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.Jacks)
                {
                    if (byChange == 1)
                    {
                        Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos, "MasterJiLanternJackChallenge02",
                                true, 120, 140, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true); 
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.SmashieBashie)
                {
                    if (byChange == 1)
                    {
                        ShowHelpfulBubble("MasterJiSnowballBarrageTip01", 400);
                    }
                }
                else if (enActiveChallenge == ArcadiaDojoBagman.DojoChallenge.SeasonChange)
                {
                    if (byChange == 1)
                    {
                        // The usual enemy-instantiation sending is switched off around this spawn
                        // and the enemy's network flag cleared; the forwarded change byte lets the
                        // client build its own hydra through this same branch.
                        ServerHelper.SendEnemyInstantiation = false;
                        Enemy xEnemy = PrepareEnemy(EnemyCodex.EnemyTypes.SoloHydra_Autumn, v2TopLeft + new Vector2(319, 235));
                        SoloHydraAI xHydra = xEnemy.xBehaviour as SoloHydraAI;
                        xHydra.bAlwaysBreath = true;
                        xHydra.bActive = true;
                        xHydra.InitBallzAndStuff(xEnemy.xTransform.v2Pos);
                        foreach (SoloHydraAI.HydraBall hb in xHydra.lxBalls)
                        {
                            Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(hb.xRC, 40, 1f, 0f, 0), true);                               
                        }
                        xEnemy.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
                        // The hydra starts walking and cannot breathe for 60; four OnUpdate calls
                        // run its behaviour ahead before sending is switched back on.
                        xHydra.iCannotBreathFor = 60;
                        xHydra.enCurrentAction = SoloHydraAI.Action.Walkin;
                        xEnemy.bInstantiateInNetwork = false;
                        xHydra.OnUpdate();
                        xHydra.OnUpdate();
                        xHydra.OnUpdate();
                        xHydra.OnUpdate();
                        ServerHelper.SendEnemyInstantiation = true;
                    }
                }
                // Only the server forwards, and only for a player other than its own local one.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    if (pvCurrentPlayer != CAS.LocalPlayer)
                    {
                        OutMessage outMsg = xBagman.CreateMessage(false);
                        outMsg.Write(byPlayerNumber);
                        outMsg.Write((byte)0);
                        outMsg.Write(byChange);
                        xBagman.SendMessage(outMsg);
                    }
                }
            }
        }
    }
}
