using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Arcade floor 10's Dalbedex, who threw at his creation without his animation set. </summary>
    [Collection("game")]
    public class EnemyAnimationSetDalbedexTests
    {
        private readonly GameHost host;

        public EnemyAnimationSetDalbedexTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// Dalbedex in his arcade room (floor 10, reached as set-up, the other two bosses of the floor counted as met so
        /// that his room is drawn): his axe's swings take the player's HP; brought low, a sword swing fells him as his
        /// code has it (his fake death: he lies in his death pose at 1 HP, waiting for the berserk, the room still shut);
        /// his scene before the berserk heals him and lets him be hurt, he rises in his berserk (his own bar), and once
        /// his HP floor is lifted and his HP set low, sword swings take him to 10 HP or less, he falls for good at his
        /// next action (RogueKill) and his room's gates open.
        /// </summary>
        [Fact]
        public void DalbedexInHisArcadeRoomFallsRisesInHisBerserkAndFallsForGood()
        {
            try
            {
                Assert.True(host.EnterArcadia("Dal"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Run(g =>
                {
                    GameSessionData.RogueLikeSession xRun = g.xGameSessionData.xRogueLikeSession;
                    xRun.iCurrentFloor = 9;
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.EvilEye);
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.CptBones);
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.iCurrentFloor == 10
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    return 0;
                });
                Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
                Enemy xDalbedex = host.Run(g => g.xEntityMaster.lxActiveEnemies.First(e => e.enType == EnemyCodex.EnemyTypes.GhostShip_Dalbedex));
                Behaviours.DalbedexBattleAI xAI = xDalbedex.xBehaviour as Behaviours.DalbedexBattleAI;
                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < iHP, 1500));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xAI.enCurrentAction == Behaviours.DalbedexBattleAI.Action.AttackA
                    || xAI.enCurrentAction == Behaviours.DalbedexBattleAI.Action.AttackB, 1500));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xAI.enCurrentAction != Behaviours.DalbedexBattleAI.Action.AttackA
                    && xAI.enCurrentAction != Behaviours.DalbedexBattleAI.Action.AttackB, 300));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                // A swing in the player's hit stun is lost: a few are tried.
                for (int i = 0; i < 5 && !host.Run(g => xAI.bHasFakeDied); i++)
                {
                    host.Press(Keys.Right);
                    host.Run(g =>
                    {
                        xDalbedex.xBaseStats.iHP = 1;
                        xDalbedex.xTransform.v2Pos = g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(24, 0);
                        return 0;
                    });
                    host.Press(Keys.Z);
                    host.FramesUntil(g => xAI.bHasFakeDied, 30);
                }
                Assert.True(host.Run(g => xAI.bHasFakeDied));
                Assert.True(host.Run(g => !xDalbedex.bDefeated && xDalbedex.xRenderComponent.iActiveAnimation >= 1000 && g.xLevelMaster.xZoningHelper.bDisallowZoning
                    && (xAI.enCurrentAction == Behaviours.DalbedexBattleAI.Action.WaitingForBerserk || xAI.enCurrentAction == Behaviours.DalbedexBattleAI.Action.BerserkGO)));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xAI.bBerserkActivated, 600));
                Assert.True(host.Run(g => !xDalbedex.xBaseStats.bDamageIneffective && xAI.iHPAtBerserk == 1 + xDalbedex.xBaseStats.iMaxHP / 3
                    && ((xDalbedex as Boss).xHPRenderComponent as DalbedexBossHPRenderComponent).bInBerserk && g.xLevelMaster.xZoningHelper.bDisallowZoning));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xDalbedex.xBaseStats.fHPCantGoBelow < 0, 6000));
                host.Run(g => xDalbedex.xBaseStats.iHP = 40);
                for (int i = 0; i < 30 && !host.Run(g => xDalbedex.bDefeated); i++)
                {
                    host.Press(Keys.Right);
                    host.Run(g => xDalbedex.xTransform.v2Pos = g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(24, 0));
                    host.Press(Keys.Z);
                    host.FramesUntil(g => xDalbedex.bDefeated, 30);
                }
                Assert.True(host.Run(g => xDalbedex.bDefeated && xAI.bGoDieNextBreak && !xAI.bActive));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xLevelMaster.xZoningHelper.bDisallowZoning, 300));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
