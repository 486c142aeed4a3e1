/*
 * A story game equips a wooden shield, holds the shield key by adding X straight into the host's
 * held-keys list, and has a slime strike the player. The strike must lower the shield's HP and
 * leave the player's HP unchanged.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class ShieldTests
    {
        private readonly GameHost host;

        public ShieldTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void HoldingTheShieldKeyTheShieldTakesAnEnemysHitInsteadOfThePlayer()
        {
            // The host's static list of held keys; a key added to it stays down across frames
            // until removed.
            List<Keys> lenKeysDown = GameHost.lenKeysDown;
            try
            {
                Assert.True(host.StartStoryGame());
                host.Run(g => { g._Item_Equipped(ItemCodex.ItemTypes._Shield_WoodenShield, Equipment.EquipSlot.Shield, g.xLocalPlayer, false); return 0; });
                // Waits up to 1000 frames for a full shield, so the drop measured later starts
                // from its maximum.
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iShieldHP == g.xLocalPlayer.xEntity.xBaseStats.iShieldMaxHP, 1000));

                // Facing down with the shield key (X) held, a slime below strikes the player.
                host.Press(Keys.Down);
                // Added inside Run so that the list is changed on the game thread.
                host.Run(() => lenKeysDown.Add(Keys.X));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iInShield == 2, 60));
                // Past the raise's perfect guard (AShieldRaisedJustBeforeTheHitGuardsPerfectly), which takes nothing from the shield.
                Assert.True(host.FramesUntil(g => !g.xLocalPlayer.xEntity.xBaseStats.bPerfectGuard, 60));
                BaseStats xStats = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats);
                // Both values are taken before the slime is added, so any change comes from its
                // strike.
                int iHP = xStats.iHP, iShieldHP = xStats.iShieldHP;
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, 20)));
                host.EnemyStrikes(xSlime);

                Assert.Equal(iHP, host.Run(g => xStats.iHP));
                Assert.True(host.Run(g => xStats.iShieldHP) < iShieldHP);
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
