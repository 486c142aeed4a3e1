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
    }
}
