/*
 * Two key-driven tests on Arcadia's shops, sharing one game through GameHost and restoring the
 * save in their finally blocks. EnterArcadia comes first in each; ShopOn waits for a shop page to
 * finish opening before the next key; CloseShop leaves no shop open before the quit. The first
 * test steps down the Bishop's entries to the catalyst page, equips one catalyst with Right and
 * returns, checking the Arcadia bagman's catalyst counter as it goes. The second sets the dojo
 * flag, reloads Arcadia and runs the first dojo fight twice, once lost and once won, each ending
 * back before Master Ji.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> The Bishop's catalyst page and Master Ji's dojo fights in Arcadia. </summary>
    [Collection("game")]
    public class ArcadiaDojoAndCatalystTests
    {
        /// <summary>
        /// One game is shared by every test in the "game" collection, so each test must undo what
        /// it changes.
        /// </summary>
        private readonly GameHost host;

        public ArcadiaDojoAndCatalystTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary> Into Arcadia by keys, past the arrival cutscene and the pause in which NPCs are not talked to. </summary>
        private void EnterArcadia()
        {
            Assert.True(host.EnterArcadia("Patron"));
            host.Frames(30);
            // A z pressed while the NPC interaction cooldown is above zero would not start a talk,
            // hence the wait for 0 after the cutscene.
            Assert.True(host.FramesUntil(g => !g.xCutsceneMaster.bInCutscene && NPC.GlobalNPCInteractionCooldown == 0, 3000));
        }

        /// <summary>
        /// True once the shop shows enMenu and its open/close counter has reached 0, within 120
        /// frames.
        /// </summary>
        private bool ShopOn(ShopMenu.ShopType enMenu) => host.FramesUntil(g => g.xShopMenu.enCurrentMenu == enMenu && g.xShopMenu.iOpenCloseCounter == 0, 120);

        private void CloseShop()
        {
            // ExitShop is called only when a shop is open.
            host.Run(g => { if (g.xShopMenu.bInMenu) g.xShopMenu.ExitShop(); return 0; });
        }

        /// <summary> The Bishop's shop lists the catalyst entry; z on it opens the catalyst page, where Right equips one. </summary>
        [Fact]
        public void TheBishopsCatalystEntryOpensTheCatalystPage()
        {
            try
            {
                EnterArcadia();
                Vector2 v2Bishop = host.Run(g => g.dixNPCList.Values.First(x => x.enType == NPCCodex.NPCTypes.Halloween_Bishop).xTransform.v2Pos);
                // The player is set 20 px below the Bishop, and two frames pass before z.
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(v2Bishop + new Vector2(0, 20)); return 0; });
                host.Frames(2);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xShopMenu.bInMenu && g.xShopMenu.iOpenCloseCounter == 0, 120));
                // The catalyst entry is 41, fourth in this list, so three Downs from the first
                // entry reach it.
                Assert.Equal(new List<int> { 12, 13, 27, 41, 3 }, host.Run(g => g.xShopMenu.liEntries.ToList()));

                host.Press(Keys.Down);
                host.Press(Keys.Down);
                host.Press(Keys.Down);
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.CatalystMenu));
                // The bagman's counter is above 0 while the catalyst page is open and must be back
                // at 0 after it closes.
                Assert.True(host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().iInCatalystMenu) > 0);
                host.Press(Keys.Right);
                // One Right equips one catalyst.
                Assert.Equal(1, host.Run(g => CAS.WorldRogueLikeData.byCatalystsEquipped));
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.PreMenu));
                Assert.True(host.FramesUntil(g => g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().iInCatalystMenu == 0, 120));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                // The catalyst level is set back to 0 and saved, so later tests do not inherit the
                // equipped catalyst.
                host.Run(g => { g.NewCatalystLevel(0); g._Saving_SaveRogueToFile(); return 0; });
                CloseShop();
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// In the built dojo (flag set up), the first fight on Master Ji's page brings its enemies; lost (hit unguarded) and
        /// quit, or won (its enemies killed as they come), it ends back in the dojo before Master Ji.
        /// </summary>
        [Fact]
        public void ADojoFightBringsItsEnemiesAndEndsBackInTheDojo()
        {
            // Each call looks up the dojo bagman's first instance anew on the given frame.
            System.Func<Game1, Bagmen.ArcadiaDojoBagman.DojoInstance> Dojo = g => g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaDojoBagman>().lxDojoInstances[0];
            // Back means no challenge running, summon stage -1, the player within 8 px of (9320,
            // 9180) and dojo practice off.
            System.Func<Game1, bool> BackInTheDojo = g => !Dojo(g).bInChallenge && Dojo(g).iSummonStage == -1 && Vector2.Distance(g.xLocalPlayer.xEntity.xTransform.v2Pos, new Vector2(9320, 9180)) < 8
                && !g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().bInDojoPractice;
            try
            {
                EnterArcadia();
                host.Run(g => g.xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_Improvement_Dojo));
                host.Run(g => { g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewArcadia), 0); return 0; });
                // Waiting for zoning to start first keeps the next wait from passing on the state
                // before the switch.
                Assert.True(host.FramesUntil(g => g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0, 60));
                Assert.True(host.FramesUntil(g => g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xStateMaster.enPlayingState == StateMaster.GameplayStates.Playing, 3000));
                host.Frames(30);
                // The start is 50 px below the return point; Up held 90 frames walks to the
                // counter.
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(new Vector2(9320, 9230)); return 0; });
                // Round 0 is lost and round 1 won; both must end back in the dojo and before
                // Master Ji.
                for (int i = 0; i < 2; i++)
                {
                    host.Hold(Keys.Up, 90);
                    // z talks, z picks the dojo entry, and z starts the first fight,
                    // PillarMountains.
                    host.Press(Keys.Z);
                    Assert.True(host.FramesUntil(g => g.xShopMenu.bInMenu && g.xShopMenu.iOpenCloseCounter == 0, 120));
                    host.Press(Keys.Z);
                    Assert.True(ShopOn(ShopMenu.ShopType.DojoMenu));
                    host.Press(Keys.Z);
                    Assert.True(host.FramesUntil(g => Dojo(g).bInChallenge && Dojo(g).lxEnemies.Count > 0, 300));
                    Assert.Equal(Bagmen.ArcadiaDojoBagman.DojoChallenge.PillarMountains, host.Run(g => Dojo(g).enActiveChallenge));
                    // Every summoned enemy must stand with X strictly between 10000 and 10640.
                    Assert.True(host.Run(g => Dojo(g).lxEnemies.All(e => e.xTransform.v2Pos.X > 10000 && e.xTransform.v2Pos.X < 10640)));
                    if (i == 0)
                    {
                        // Lost: the slime's hit, unguarded, ends the fight; Down to Quit, z.
                        Assert.True(host.FramesUntil(g => g.xStolenInput == Dojo(g) && Dojo(g).iGUICounter > 50, 1200));
                        host.Press(Keys.Down);
                    }
                    else
                    {
                        // Won: each enemy killed as it comes (its ultimate guard lifted, as a perfect guard of its blow would).
                        Assert.True(host.FramesUntil(g =>
                        {
                            foreach (Enemy xEnemy in Dojo(g).lxEnemies.ToList())
                            {
                                xEnemy.xBaseStats.bUltimateGuard = false;
                                // HP + 1 damage exceeds the enemy's HP; since this runs each
                                // frame, enemies summoned later are killed as they come.
                                g._Enemy_TakeDamage(xEnemy, xEnemy.xBaseStats.iHP + 1, 0, null);
                            }
                            // The fight is over once the dojo holds the input with its GUI counter
                            // at 60 or more.
                            return g.xStolenInput == Dojo(g) && Dojo(g).iGUICounter >= 60;
                        }, 1500));
                        Assert.Contains(Bagmen.ArcadiaDojoBagman.DojoChallenge.PillarMountains, host.Run(g => CAS.LocalRogueLikeData.henDojoChallengesCompleted.ToList()));
                    }
                    // z confirms the result screen in both rounds.
                    host.Press(Keys.Z);
                    Assert.True(host.FramesUntil(BackInTheDojo, 120));
                    Assert.True(host.FramesUntil(g => g.xDialogueSystem.bInDialogue, 30));
                    host.Press(Keys.Z);
                    // The cooldown must reach 0 again, or the next round's z would not talk to
                    // Master Ji.
                    Assert.True(host.FramesUntil(g => !g.xDialogueSystem.bInDialogue && NPC.GlobalNPCInteractionCooldown == 0, 120));
                }
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                // The flag and completed challenges are cleared and saved, so later tests see no
                // built dojo.
                host.Run(g =>
                {
                    g.xGlobalData.WorldRelevantData.henActiveFlags.Remove(FlagCodex.FlagID._Roguelike_Improvement_Dojo);
                    CAS.LocalRogueLikeData.henDojoChallengesCompleted.Clear();
                    g._Saving_SaveRogueToFile();
                    return 0;
                });
                CloseShop();
                host.QuitToMainMenu();
            }
        }
    }
}
