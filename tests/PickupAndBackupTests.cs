using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Round-2 gaps found in play: health orbs, the backup restore, a loaded weapon's pictures, a client's talk. </summary>
    [Collection("game")]
    public class PickupAndBackupTests
    {
        private readonly GameHost host;

        public PickupAndBackupTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private void QuitToMenu()
        {
            host.Run(() =>
            {
                GameHost.lenKeysDown.Clear();
                if (host.Game.xStateMaster.enGameState == StateMaster.GameStates.InGame)
                    host.Game._State_QuitSession();
            });
            host.Frames(2);
        }

        /// <summary> A hurt player walks over a dropped health orb: it heals a tenth of max HP and is gone. </summary>
        [Fact]
        public void WalkingOverAHealthOrbHealsAndTakesIt()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                BaseStats xStats = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats);
                host.Run(() => xStats.iHP = xStats.iMaxHP / 2);
                Item xOrb = host.Run(g => g._EntityMaster_AddItem(ItemCodex.ItemTypes._Orb_Health_Medium, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(20, 0), 0, 1, Vector2.Zero));
                host.Frames(Item.iFlightFrames);
                host.Run(() => GameHost.lenKeysDown.Add(Keys.Right));
                host.Frames(40);
                host.Run(() => GameHost.lenKeysDown.Remove(Keys.Right));
                Assert.Equal(xStats.iMaxHP / 2 + xStats.iMaxHP / 10, host.Run(g => xStats.iHP));
                Assert.False(host.Run(g => g.dixItemList.ContainsKey(xOrb.iID)));
            }
            finally
            {
                QuitToMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
        /// <summary>
        /// A slot whose character file is broken is restored at the next start of the game from the newest backup of
        /// that slot (the autosave's backup folder of a played character), and the broken file is kept aside.
        /// </summary>
        [Fact]
        public void ABrokenCharacterFileIsRestoredFromItsBackupAtTheNextStart()
        {
            string sAppData = host.Run(g => g.sAppData);
            string sConfig = Path.Combine(Path.GetTempPath(), "game-restore-" + Guid.NewGuid().ToString("N"));
            string sSecond = Path.Combine(sConfig, "Secrets of Elmevo");
            Process xSecond = null;
            Assert.True(host.StartStoryGame(5, "Resty"));
            try
            {
                QuitToMenu();
                string sBackup = Directory.GetDirectories(Path.Combine(sAppData, "Backups"), "Resty_*").Single();
                string sCopy = Path.Combine(sSecond, "Backups", Path.GetFileName(sBackup));
                Directory.CreateDirectory(sCopy);
                Directory.CreateDirectory(Path.Combine(sSecond, "Characters"));
                foreach (string sFile in Directory.GetFiles(sBackup))
                    File.Copy(sFile, Path.Combine(sCopy, Path.GetFileName(sFile)));
                byte[] abyBackup = File.ReadAllBytes(Path.Combine(sCopy, "latest.cha"));
                string sSlot = Path.Combine(sSecond, "Characters", "5.cha");
                File.WriteAllBytes(sSlot, abyBackup.Take(40).ToArray());

                ProcessStartInfo xStart = new ProcessStartInfo("dotnet");
                xStart.ArgumentList.Add(Path.Combine(Path.GetDirectoryName(typeof(Game1).Assembly.Location), "Game.dll"));
                xStart.Environment["XDG_CONFIG_HOME"] = sConfig;
                xStart.UseShellExecute = false;
                xSecond = Process.Start(xStart);
                Stopwatch xWatch = Stopwatch.StartNew();
                while (File.ReadAllBytes(sSlot).Length != abyBackup.Length && xWatch.Elapsed < TimeSpan.FromMinutes(5) && !xSecond.HasExited)
                    Thread.Sleep(1000);
                Assert.Equal(abyBackup, File.ReadAllBytes(sSlot));
                Assert.Single(Directory.GetFiles(Path.Combine(sSecond, "Characters"), "badload_slot5_*.cha"));
            }
            finally
            {
                if (xSecond != null && !xSecond.HasExited)
                    xSecond.Kill(true);
                xSecond?.WaitForExit();
                QuitToMenu();
                host.Run(g => { g._Saving_DeleteCharacterFile(5); g._Saving_DeleteWorldFile(5); return 0; });
                foreach (string sDir in Directory.GetDirectories(Path.Combine(sAppData, "Backups"), "Resty_*"))
                    Directory.Delete(sDir, true);
                if (Directory.Exists(sConfig))
                    Directory.Delete(sConfig, true);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
        /// <summary>
        /// A sword put on from the inventory page by keys gets its pictures into the attack animations' weapon layer once
        /// its assets have loaded (the iron sword, which no other test loads first).
        /// </summary>
        [Fact]
        public void ASwordPutOnFromTheInventoryGetsItsPicturesOnceLoaded()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                host.Run(g => g._Item_PickUp(ItemCodex.ItemTypes._OneHanded_IronSword, g.xLocalPlayer));
                // The menu keeps its cursors between games, so the tab cursor is put on the first tab.
                host.Run(g => g.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character);
                host.Press(Keys.Escape);
                host.Press(Keys.Right);
                host.Press(Keys.Right);
                host.Press(Keys.Z);
                host.Press(Keys.Z);
                int iPos = host.Run(g => g.xInGameMenu.xInventoryView.lxSortedInventoryView.FindIndex(x => x.xItemDescription.enType == ItemCodex.ItemTypes._OneHanded_IronSword));
                for (int i = 0; i < iPos; i++)
                    host.Press(Keys.Right);
                host.Press(Keys.Z);
                Assert.Equal(ItemCodex.ItemTypes._OneHanded_IronSword, host.Run(g => g.xLocalPlayer.xEquipment.xWeapon?.enItemType ?? ItemCodex.ItemTypes.Null));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xRenderComponent.dixAnimations[100].xTextureSet.txWeapon != RenderMaster.txNullTex, 600));
            }
            finally
            {
                host.Run(() =>
                {
                    if (host.Game.xInGameMenu.bInGameMenu)
                        host.Game.xInGameMenu.TrueExit();
                    host.Game.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character;
                    host.Game.xInGameMenu.xInventoryView.iInventoryPosition = 0;
                });
                QuitToMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
