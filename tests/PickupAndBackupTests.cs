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
                host.Hold(Keys.Right, 40);
                Assert.Equal(xStats.iMaxHP / 2 + xStats.iMaxHP / 10, host.Run(g => xStats.iHP));
                Assert.False(host.Run(g => g.dixItemList.ContainsKey(xOrb.iID)));
            }
            finally
            {
                host.QuitToMainMenu();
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
            Assert.True(host.StartStoryGame(5, "Resty"));
            try
            {
                host.QuitToMainMenu();
                using (SecondGame xSecond = new SecondGame(host))
                {
                    string sBackup = Directory.GetDirectories(Path.Combine(sAppData, "Backups"), "Resty_*").Single();
                    string sCopy = Path.Combine(xSecond.AppData, "Backups", Path.GetFileName(sBackup));
                    Directory.CreateDirectory(sCopy);
                    foreach (string sFile in Directory.GetFiles(sBackup))
                        File.Copy(sFile, Path.Combine(sCopy, Path.GetFileName(sFile)));
                    byte[] abyBackup = File.ReadAllBytes(Path.Combine(sCopy, "latest.cha"));
                    string sSlot = Path.Combine(xSecond.AppData, "Characters", "5.cha");
                    File.WriteAllBytes(sSlot, abyBackup.Take(40).ToArray());

                    xSecond.Start();
                    Stopwatch xWatch = Stopwatch.StartNew();
                    while (File.ReadAllBytes(sSlot).Length != abyBackup.Length && xWatch.Elapsed < TimeSpan.FromMinutes(5) && !xSecond.Process.HasExited)
                        Thread.Sleep(1000);
                    Assert.Equal(abyBackup, File.ReadAllBytes(sSlot));
                    Assert.Single(Directory.GetFiles(Path.Combine(xSecond.AppData, "Characters"), "badload_slot5_*.cha"));
                }
            }
            finally
            {
                host.QuitToMainMenu();
                host.Run(g => { g._Saving_DeleteCharacterFile(5); g._Saving_DeleteWorldFile(5); return 0; });
                foreach (string sDir in Directory.GetDirectories(Path.Combine(sAppData, "Backups"), "Resty_*"))
                    Directory.Delete(sDir, true);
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
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
