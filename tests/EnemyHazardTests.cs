using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Enemies whose leavings (goo, gas) act on the player. </summary>
    [Collection("game")]
    public class EnemyHazardTests
    {
        private readonly GameHost host;

        public EnemyHazardTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// A shadow slime placed near the player in the arena hops and leaves its goo, which slows the player walking in it
        /// (no fatal error); its health set to 1, a sword swing kills it and it is removed.
        /// </summary>
        [Fact]
        public void AShadowSlimesGooSlowsThePlayerAndTheSlimeIsKilled()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false);
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindArena01, 3000));
                Enemy xEnemy = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.ShadowSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, 60)));
                // Its first hop (which drops the goo) may come after a shockwave and its rest, some 300 frames in, and the hop is a coin toss.
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xEntityMaster.dixDynamicEnvironment.Values.OfType<SlowSlime>().Any(), 1200));
                // The player is set just above the goo and walks down into it.
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = g.xEntityMaster.dixDynamicEnvironment.Values.OfType<SlowSlime>().First().xTransform.v2Pos + new Vector2(0, -14);
                    return 0;
                });
                Assert.True(host.HoldUntil(Keys.Down, g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.fCurrentMoveSpeedDebuff < 1f, 20));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                host.Press(Keys.Right);
                host.Run(g =>
                {
                    xEnemy.xBaseStats.iHP = 1;
                    xEnemy.xTransform.v2Pos = g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(18, 0);
                    return 0;
                });
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xEntityMaster.lxActiveEnemies.Contains(xEnemy), 300));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// A slime drop started by the host's network instruction (speed, direction), as a client's drop is, lays its floor
        /// slime where it lands under the drop's ID plus one, the ID the host's own drop gives it.
        /// </summary>
        [Fact]
        public void ASlimeDropStartedByTheHostsInstructionLaysItsFloorUnderTheNextID()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0);
                    return 0;
                });
                Assert.True(host.ArrivedIn(Level.ZoneEnum.EvergrindArena01, 3000));
                ushort iID = host.Run(g =>
                {
                    DynamicEnvironment xDrop = g._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaSlimeGoesRain, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, 80));
                    xDrop.OnNetworkInstruction(0.5f, 1f, 0f);
                    return xDrop.iID;
                });
                // The drop travels 90 frames.
                host.Frames(100);
                Assert.Equal(DynamicEnvironmentCodex.ObjectTypes.PapaSlime_GreenSlimePrisonFloor,
                    host.Run(g => g.xEntityMaster.dixDynamicEnvironment.TryGetValue((ushort)(iID + 1), out DynamicEnvironment xFloor) ? xFloor.enType : DynamicEnvironmentCodex.ObjectTypes.Null));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// A ghost ship hauntie placed beside the player in the arena attacks; its ectoplasm drops lay slowing puddles where they
        /// fall and end, the player walking into a puddle is slowed, and the puddle goes after its lifetime (no fatal error).
        /// </summary>
        [Fact]
        public void AHauntiesDropsLayPuddlesThatSlowThePlayerAndGo()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindArena01, 3000));
                host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_Hauntie, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(40, 0)));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xEntityMaster.dixActiveSpellInstances.Values.Any(s => s is _EnemySpells_HauntieEctoplasmDrop), 1200));
                ISpellInstance xDrop = host.Run(g => g.xEntityMaster.dixActiveSpellInstances.Values.First(s => s is _EnemySpells_HauntieEctoplasmDrop));
                // The drop lays its puddles and ends soon after it is made.
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xEntityMaster.dixActiveSpellInstances.ContainsValue(xDrop), 120));
                SlowSlime xPuddle = host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<SlowSlime>().FirstOrDefault(s => s.enType == DynamicEnvironmentCodex.ObjectTypes.DYNAMIC__SLOW_PUDDLE));
                Assert.NotNull(xPuddle);
                // The player is set just above the puddle and walks down into it.
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = xPuddle.xTransform.v2Pos + new Vector2(0, -14);
                    return 0;
                });
                Assert.True(host.HoldUntil(Keys.Down, g => GameHost.Fatal(g) != null || g.xCollisionMaster.TryCollision(xPuddle.colDebuffCollider, g.xLocalPlayer.xEntity.xCollisionComponent.xMovementCollider)
                    && g.xLocalPlayer.xEntity.xBaseStats.fCurrentMoveSpeedDebuff < 1f, 20));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xEntityMaster.dixDynamicEnvironment.ContainsValue(xPuddle), xPuddle.iDeath + 10));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// A Yeti placed near the player in the arena breathes ice on it: the ice holds the player, in its frozen pose, against a
        /// held arrow key, then ends on its own, and the player walks again.
        /// </summary>
        [Fact]
        public void AYetisIceHoldsThePlayerAndEnds()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0);
                    return 0;
                });
                Assert.True(host.ArrivedIn(Level.ZoneEnum.EvergrindArena01, 3000));
                Enemy xYeti = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Yeti, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(-50, 0)));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xStolenInput is FrozenPlayer, 3000));
                // Set-up: the Yeti is removed, so that no blow of its ends the ice early or freezes the player again.
                float fX = host.Run(g =>
                {
                    xYeti.bToBeDestroyed = true;
                    return g.xLocalPlayer.xEntity.xTransform.v2Pos.X;
                });
                host.Hold(Keys.Left, 60);
                Assert.True(host.Run(g => g.xStolenInput is FrozenPlayer && Utility.IsWithinRange(g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation, 2600, 2603)
                    && g.xLocalPlayer.xEntity.xTransform.v2Pos.X >= fX));
                Assert.True(host.FramesUntil(g => g.xStolenInput == null && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 8, 300));
                fX = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X);
                host.Hold(Keys.Left, 30);
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X < fX - 5));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// A Yeti's ice breath that reaches the player leaves it chilled, not burning.
        /// </summary>
        [Fact]
        public void AYetisIceBreathChillsThePlayerWithoutBurningIt()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0);
                    return 0;
                });
                Assert.True(host.ArrivedIn(Level.ZoneEnum.EvergrindArena01, 3000));
                host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Yeti, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(-50, 0)));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null
                    || g.xLocalPlayer.xEntity.xBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Chilled), 3000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.False(host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Burning)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
