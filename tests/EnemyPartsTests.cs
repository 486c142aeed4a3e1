using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class EnemyPartsTests
    {
        private readonly GameHost host;

        public EnemyPartsTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// Enemies whose behaviour reads parts of their instance (a skeleton's sword and handle, a
        /// brawler bot's landing shadow) are placed beside the player in the story's first zone:
        /// each acts, and the player's sword kills it, with no fatal error.
        /// </summary>
        [Fact]
        public void EnemiesWithExtraPartsPlacedInAStoryZoneActAndCanBeKilled()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g => { g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false); return 0; });
                host.Frames(10);
                host.Press(Keys.Right);
                foreach (EnemyCodex.EnemyTypes enType in new[] { EnemyCodex.EnemyTypes.BrawlerBot, EnemyCodex.EnemyTypes.GhostShip_Skeleton })
                {
                    Enemy xEnemy = host.Run(g => g._EntityMaster_AddEnemy(enType, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(18, 0)));
                    Vector2 v2Start = host.Run(g => xEnemy.xTransform.v2Pos);
                    if (enType == EnemyCodex.EnemyTypes.BrawlerBot)
                    {
                        // As a level's script places one on a ledge: it jumps down 20 once
                        // the player is near; it acts when it has landed.
                        host.Run(g => { (xEnemy.xBehaviour as Behaviours.BrawlerBotAI).SetJumpInfo(0, new Vector2(1, 0), 20, xEnemy.xCollisionComponent.ibitCurrentColliderLayer, new Rectangle((int)v2Start.X - 100, (int)v2Start.Y - 100, 200, 200)); return 0; });
                        Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xEnemy.xTransform.v2Pos.Y >= v2Start.Y + 20, 300));
                    }
                    else
                    {
                        ushort iAnimation = host.Run(g => xEnemy.xRenderComponent.iActiveAnimation);
                        Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xEnemy.xRenderComponent.iActiveAnimation != iAnimation || xEnemy.xTransform.v2Pos != v2Start, 120));
                    }
                    host.Frames(30);
                    Assert.Null(host.Run(g => GameHost.Fatal(g)));

                    // A skeleton is hit only in twilight, as on the ghost ship: the player goes in
                    // (the skeleton fades its sword in and its handle out) and back out after.
                    bool bTwilight = enType == EnemyCodex.EnemyTypes.GhostShip_Skeleton;
                    host.Run(g => { if (bTwilight) g.EnterTwilightMode(g.xLocalPlayer); xEnemy.xTransform.v2Pos = g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(18, 0); xEnemy.xBaseStats.iHP = 1; return 0; });
                    host.Press(Keys.Z);
                    Assert.True(host.FramesUntil(g => xEnemy.bDefeated, 30));
                    host.Frames(30);
                    host.Run(g => { if (bTwilight) g.ExitTwilightMode(g.xLocalPlayer); return 0; });
                    Assert.Null(host.Run(g => GameHost.Fatal(g)));
                }
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
