using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class MultiplayerTests
    {
        private readonly GameHost host;

        public MultiplayerTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// A character saved with a sword and shield at level 4 is read by a second game at its start (its
        /// character page) and loaded on joining: it joins this host's lobby with them, its file stays as
        /// saved, and once the host starts, both play in the host's level, where its strike hurts an enemy on the host.
        /// </summary>
        [Fact]
        public void ASecondGameJoinsTheHostWithConnectAndPlaysInItsLevel()
        {
            Assert.True(host.HostStoryGame("Blade"));
            try
            {
                using (SecondGame xSecond = new SecondGame(host))
                {
                    host.Run(() =>
                    {
                        Game1 g = host.Game;
                        PlayerView xView = g.xLocalPlayer;
                        g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, xView, false);
                        g._Item_Equipped(ItemCodex.ItemTypes._Shield_WoodenShield, Equipment.EquipSlot.Shield, xView, false);
                        for (int i = 0; i < 3; i++)
                            g._Player_ApplyLvUpBonus(xView);
                    });
                    xSecond.TakeCharacterOf(host);
                    string sFile = Path.Combine(xSecond.AppData, "Characters", "0.cha");
                    byte[] abySaved = File.ReadAllBytes(sFile);
                    xSecond.Start();
                    Assert.True(host.RunUntil(g => xSecond.Process.HasExited || g.dixPlayers.Count > 1, 300));
                    Assert.False(xSecond.Process.HasExited);
                    PlayerView xJoined = host.Run(g => g.dixPlayers.Values.First(x => x != g.xLocalPlayer));
                    Assert.Equal("Blade", host.Run(g => xJoined.sNetworkNickname));
                    Assert.Equal(host.Run(g => (int)g.xLocalPlayer.xViewStats.iLevel), host.Run(g => (int)xJoined.xViewStats.iLevel));
                    Assert.Equal(ItemCodex.ItemTypes._OneHanded_WoodenSword, host.Run(g => xJoined.xEquipment.xWeapon?.enItemType ?? ItemCodex.ItemTypes.Null));
                    Assert.Equal(ItemCodex.ItemTypes._Shield_WoodenShield, host.Run(g => xJoined.xEquipment.xShield?.enItemType ?? ItemCodex.ItemTypes.Null));
                    Assert.Equal(abySaved, File.ReadAllBytes(sFile));

                    // After some seconds in the lobby (its join's sync done), the host starts from its lobby (its
                    // selection is on start); the second game loads the same level and tells the host once it has.
                    // Its reports reach the host only after the host's own load: the host waits for them, not for
                    // the report of its join.
                    host.RunUntil(g => false, 5);
                    host.HoldMessages = true;
                    try
                    {
                        host.Press(Keys.Z);
                        Assert.True(host.FramesUntil(g => g.xLevelMaster.xZoningHelper.iZoningStateProgress == 4, 3000));
                        host.Frames(30);
                        Assert.Equal(4, host.Run(g => g.xLevelMaster.xZoningHelper.iZoningStateProgress));
                    }
                    finally
                    {
                        host.HoldMessages = false;
                        host.Frames(1);
                    }
                    Assert.True(host.RunUntil(g => xSecond.Process.HasExited || g.xStateMaster.enGameState == StateMaster.GameStates.InGame
                        && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.dixPlayers.Values.All(x => x.bInitializedToServer), 180));
                    Assert.False(xSecond.Process.HasExited);

                    // Its keys act on the host: by keys in its window it turns down (the press also brings the
                    // host's copy of it to where it stands); set-up, a slime below it; it strikes, and the slime
                    // loses HP on the host.
                    host.RunUntil(g => false, 3);
                    Enemy xSlime = null;
                    try
                    {
                        MultiplayerMenuTests.Xdotool("search", "--sync", "--all", "--pid", xSecond.Process.Id.ToString(), "--name", ".", "windowfocus");
                        for (int i = 0; i < 5 && (xSlime == null || host.Run(g => xSlime.xBaseStats.iHP) == 1000); i++)
                        {
                            foreach (string sKey in new[] { "Down", "z" })
                            {
                                if (sKey == "z")
                                {
                                    if (xSlime != null)
                                        host.Run(() => { xSlime.xTransform.SetBoth(xJoined.xEntity.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(0, 20)); });
                                    else
                                        xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, xJoined.xEntity.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(0, 20)));
                                    host.Run(() => { xSlime.xBaseStats.iHP = 1000; });
                                }
                                MultiplayerMenuTests.Xdotool("keydown", sKey);
                                host.RunUntil(g => false, 0.15);
                                MultiplayerMenuTests.Xdotool("keyup", sKey);
                                host.RunUntil(g => false, 1);
                            }
                        }
                        Assert.True(host.Run(g => xSlime.xBaseStats.iHP) < 1000);
                    }
                    finally
                    {
                        MultiplayerMenuTests.Xdotool("search", "--all", "--pid", Environment.ProcessId.ToString(), "--name", ".", "windowfocus");
                    }
                }
            }
            finally
            {
                host.QuitToMainMenu();
                host.Frames(55);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// A joined second game's reading of a treasure map at its spot reaches the host: its message (63, sub-type 1 and
        /// the map's id, as Game1_Level.cs sends it; the dig itself has no animation without content) comes from its
        /// connection, and the host shows the dig at its copy of the reader.
        /// </summary>
        [Fact]
        public void AClientsTreasureMapReadingShowsItsDigOnTheHost()
        {
            Assert.True(host.HostStoryGame("Digger"));
            try
            {
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Lobby);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.bLevelLoaded && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                using (SecondGame xSecond = new SecondGame(host))
                {
                    xSecond.TakeCharacterOf(host);
                    xSecond.Start();
                    Assert.True(host.RunUntil(g => xSecond.Process.HasExited || g.dixPlayers.Count > 1 && g.dixPlayers.Values.All(x => x.bInitializedToServer), 300));
                    Assert.False(xSecond.Process.HasExited);
                    PlayerView xReader = host.Run(g => g.dixPlayers.Values.First(x => x != g.xLocalPlayer));
                    host.Frames(10);
                    Assert.Empty(host.Run(g => g.lxEffects.OfType<NoticeImage>().ToList()));
                    OutMessage xReading = new OutMessage(new MemoryStream());
                    xReading.Write((byte)63);
                    xReading.Write((byte)1);
                    xReading.Write((int)(ushort)TreasureMapEntry.TreasureMapID.TreasureMap01);
                    host.Receive(xReader.netConnection, xReading);
                    Assert.True(host.FramesUntil(g => g.lxEffects.OfType<NoticeImage>().Any(x => x.xRenderComponent.xTransform.v2Pos == xReader.xEntity.xTransform.v2Pos), 10));
                }
            }
            finally
            {
                host.QuitToMainMenu();
                host.Frames(55);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// A slow that the host puts on its copy of a joined second game's player (as a slime's goo does) reaches
        /// the second game: its own player, walked by keys in its window, goes slower there, as the host sees it. Before
        /// the slow, its bow shot from quick slot 1 puts the bow down on its own screen too (a readied bow slows the walk).
        /// </summary>
        [Fact]
        public void ASlowOnTheHostsCopyOfAClientSlowsTheClientsOwnPlayer()
        {
            Assert.True(host.HostStoryGame("Slowy"));
            try
            {
                using (SecondGame xSecond = new SecondGame(host))
                {
                    host.Run(g =>
                    {
                        g._Item_PickUp(ItemCodex.ItemTypes._Bow_WoodenBow, g.xLocalPlayer, 1, false);
                        g._Item_PickUp(ItemCodex.ItemTypes._Bow_Arrows, g.xLocalPlayer, 1, false);
                        g.xLocalPlayer.xEquipment.xQuickSlot1 = new Equipment.ItemSlot(ItemCodex.ItemTypes._Bow_WoodenBow);
                        return 0;
                    });
                    xSecond.TakeCharacterOf(host);
                    xSecond.Start();
                    Assert.True(host.RunUntil(g => xSecond.Process.HasExited || g.dixPlayers.Count > 1, 300));
                    PlayerView xJoined = host.Run(g => g.dixPlayers.Values.First(x => x != g.xLocalPlayer));
                    host.RunUntil(g => false, 5);
                    host.Press(Keys.Z);
                    Assert.True(host.RunUntil(g => xSecond.Process.HasExited || g.xStateMaster.enGameState == StateMaster.GameStates.InGame
                        && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.dixPlayers.Values.All(x => x.bInitializedToServer), 180));
                    Assert.False(xSecond.Process.HasExited);
                    host.RunUntil(g => false, 3);

                    // How far the second game's own player walks while the key is held for half a second, that is for
                    // some 30 of its frames (it runs at 60 a second), from where it stood to where it stops: its
                    // messages carry its own position, and a press of x (shield) after the walk brings the host's
                    // copy of it there (a press sets the copy where the client says it is; the host moves the copy
                    // in between by its own stats). The key is held and let go in one xdotool run, so that both
                    // walks last as long whatever the load, and the host takes no frames meanwhile.
                    Func<string, float> walk = sKey =>
                    {
                        Microsoft.Xna.Framework.Vector2 v2From = host.Run(g => xJoined.xEntity.xTransform.v2Pos);
                        MultiplayerMenuTests.Xdotool("keydown", sKey, "sleep", "0.5", "keyup", sKey);
                        MultiplayerMenuTests.Xdotool("keydown", "x", "sleep", "0.1", "keyup", "x");
                        host.RunUntil(g => false, 1);
                        return Microsoft.Xna.Framework.Vector2.Distance(v2From, host.Run(g => xJoined.xEntity.xTransform.v2Pos));
                    };
                    try
                    {
                        MultiplayerMenuTests.Xdotool("search", "--sync", "--all", "--pid", xSecond.Process.Id.ToString(), "--name", ".", "windowfocus");
                        MultiplayerMenuTests.Xdotool("keydown", "x", "sleep", "0.1", "keyup", "x");
                        host.RunUntil(g => false, 1);
                        // Right from the left side of its start spot (boxed in about 75 px wide: half a second
                        // free goes some 60 px), back, then right again with the slow at a fifth.
                        float fFree = walk("Right");
                        walk("Left");
                        // Its one arrow shot (C held, then let go: the host's copy readies and shoots), it walks as fast as before;
                        // with no arrow left, C readies no more.
                        MultiplayerMenuTests.Xdotool("keydown", "c");
                        Assert.True(host.RunUntil(g => xJoined.xEntity.bBowReady, 5));
                        MultiplayerMenuTests.Xdotool("keyup", "c");
                        Assert.True(host.RunUntil(g => !xJoined.xEntity.bBowReady, 5));
                        host.RunUntil(g => false, 1);
                        float fShot = walk("Right");
                        Assert.True(fShot > fFree * 0.8f, fFree + " px free, " + fShot + " px after the shot");
                        MultiplayerMenuTests.Xdotool("keydown", "c");
                        Assert.False(host.RunUntil(g => xJoined.xEntity.bBowReady, 2));
                        MultiplayerMenuTests.Xdotool("keyup", "c");
                        walk("Left");
                        host.Run(() => xJoined.xEntity.xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(100000, 0.2f)));
                        host.RunUntil(g => false, 1);
                        float fSlowed = walk("Right");
                        Assert.True(fFree > 20 && fSlowed < fFree * 0.5f, fFree + " px free, " + fSlowed + " px slowed");
                    }
                    finally
                    {
                        MultiplayerMenuTests.Xdotool("search", "--all", "--pid", Environment.ProcessId.ToString(), "--name", ".", "windowfocus");
                    }
                }
            }
            finally
            {
                host.QuitToMainMenu();
                host.Frames(55);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
        /// <summary>
        /// The host's flamethrower (learnt, on quick slot 1, C held and let go) reaches a joined second game, whose
        /// copy of it finds its caster from the message: the second game plays on without an error logged.
        /// </summary>
        [Fact]
        public void TheHostsFlamethrowerRunsOnAJoinedSecondGame()
        {
            Assert.True(host.HostStoryGame("Flamer"));
            try
            {
                using (SecondGame xSecond = new SecondGame(host))
                {
                    xSecond.TakeCharacterOf(host);
                    xSecond.Start();
                    Assert.True(host.RunUntil(g => xSecond.Process.HasExited || g.dixPlayers.Count > 1, 300));
                    host.RunUntil(g => false, 5);
                    host.Press(Keys.Z);
                    Assert.True(host.RunUntil(g => xSecond.Process.HasExited || g.xStateMaster.enGameState == StateMaster.GameStates.InGame
                        && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.dixPlayers.Values.All(x => x.bInitializedToServer), 180));
                    Assert.False(xSecond.Process.HasExited);
                    host.RunUntil(g => false, 3);
                    host.Run(g =>
                    {
                        g.xLocalPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Flamethrower, 1);
                        g._Spell_Equipped(SpellCodex.SpellTypes._Magic_Fire_Flamethrower, Equipment.EquipSlot.QuickSlot1, g.xLocalPlayer);
                        return 0;
                    });
                    host.Run(() => GameHost.lenKeysDown.Add(Keys.C));
                    host.Frames(40);
                    host.Run(() => GameHost.lenKeysDown.Remove(Keys.C));
                    Assert.True(host.FramesUntil(g => g.xEntityMaster.dixActiveSpellInstances.Values.Any(x => x is _Spells_FlamethrowerInstance), 60));
                    host.RunUntil(g => false, 3);
                    Assert.False(File.Exists(Path.Combine(xSecond.AppData, "ErrorLog.txt")));
                }
            }
            finally
            {
                host.QuitToMainMenu();
                host.Frames(55);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
