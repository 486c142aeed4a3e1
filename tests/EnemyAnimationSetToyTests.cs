using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> A boss that stood still without its animation set. </summary>
    [Collection("game")]
    public class EnemyAnimationSetToyTests
    {
        private readonly GameHost host;

        public EnemyAnimationSetToyTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// The gundam's refight in the story arena (picked as the challenge menu picks it, as set-up): a sword swing fells its
        /// hands (their health set to 1), which rise and slam down on the player (callback 0 as they land), downing the head,
        /// which lies open to blows; its health set to 1 and the player set beside it, a swing fells it and the refight ends;
        /// the player walks into its exit teleporter and arrives at the arena reception.
        /// </summary>
        [Fact]
        public void TheGundamsHandsSlamThePlayerAndItsHeadFalls()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false);
                    g.xLocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaEncounter"] = (float)(int)EnemyCodex.EnemyTypes.GundamMain;
                    g.xLocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaScaling"] = 0f;
                    g._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.ArenaBossRefightBaseLevel), 0, 0, -1, Level.ZoneEnum.None, false);
                    return 0;
                });
                Assert.True(host.ArrivedIn(Level.ZoneEnum.ArenaBossRefightBaseLevel, 3000));
                Enemy xHead = host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    foreach (Enemy xHand in g.xEntityMaster.lxActiveEnemies.Where(e => e.xBehaviour is Behaviours.GundamHandAI))
                    {
                        xHand.xTransform.v2Pos = (xHand.xBehaviour as Behaviours.GundamHandAI).v2StartPos;
                        xHand.xBaseStats.iHP = 1;
                    }
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(233, 320);
                    return g.xEntityMaster.lxActiveEnemies.First(e => e.xBehaviour is Behaviours.GundamHeadAI);
                });
                Behaviours.GundamHeadAI xHeadAI = xHead.xBehaviour as Behaviours.GundamHeadAI;
                host.Press(Keys.Up);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xHeadAI.enCurrentAction == Behaviours.GundamHeadAI.GundamAction.SmashDown, 600));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 10));
                Assert.False(host.Run(g => xHead.xBaseStats.bUntargetable));
                // The player is set on the platform beside the head (its floor's trigger puts it on the head's layer).
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(268, 200); return 0; });
                host.Frames(2);
                host.Run(g => { xHead.xBaseStats.iHP = 1; g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(302, 224); return 0; });
                host.Press(Keys.Right);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xHead.bDefeated, 30));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g._EntityMaster_GetBagmanOfType<Bagmen.BossRefightBagman>().bFinished, 120));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                // Its exit teleporter (at 225,287, below the platform) takes the player walking into it to the reception.
                Assert.True(host.HoldUntil(Keys.Down, g => g.xLocalPlayer.xEntity.xTransform.v2Pos.Y > 290, 120));
                Assert.True(host.HoldUntil(Keys.Left, g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X < 228, 120));
                Assert.True(host.HoldUntil(Keys.Up, g => g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0, 60));
                Assert.True(host.ArrivedIn(Level.ZoneEnum.EvergrindArenaReception, 3000));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
