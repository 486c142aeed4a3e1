using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> An arcade floor 6 boss that stood still without its animation set. </summary>
    [Collection("game")]
    public class EnemyAnimationSetFaeTests
    {
        private readonly GameHost host;

        public EnemyAnimationSetFaeTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// The summer and autumn fae in their arcade room (floor 6, reached as set-up, the floor's other two bosses counted as
        /// met so that theirs is drawn; their opening cutscene, absent, is set past by their bagman's instruction 1): their
        /// roots, thorns or tornadoes take the player's HP; their shared health set to 1, a sword swing fells the summer fae,
        /// which its code holds at 1 while the autumn fae stands, and a second swing fells the autumn fae, which ends the fight.
        /// </summary>
        [Fact]
        public void TheSummerAndAutumnFaeHurtThePlayerAndFall()
        {
            try
            {
                Assert.True(host.EnterArcadia("Fae"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Run(g =>
                {
                    GameSessionData.RogueLikeSession xRun = g.xGameSessionData.xRogueLikeSession;
                    xRun.iCurrentFloor = 5;
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.SeasonHydras);
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.WinterElder);
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.iCurrentFloor == 6
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                host.Run(g =>
                {
                    // Set-up: the player stands in a room beside theirs.
                    RogueLikeMode.Floor xFloor = g.xGameSessionData.xRogueLikeSession.xCurrentFloor;
                    RogueLikeMode.Room xBoss = xFloor.lxRooms.First(r => r.enRoomType == RogueLikeMode.Room.RoomTypes.Boss);
                    g.xGameSessionData.xRogueLikeSession.xCurrentRoom = xFloor.lxRooms.First(r => r.xNorth == xBoss || r.xEast == xBoss || r.xSouth == xBoss || r.xWest == xBoss);
                    return 0;
                });
                Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
                Bagmen.RogueFaeElderBattleBagman xBag = host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    Bagmen.RogueFaeElderBattleBagman xFight = g._EntityMaster_GetBagmanOfType<Bagmen.RogueFaeElderBattleBagman>();
                    xFight.OnInstruction(1);
                    return xFight;
                });
                Behaviours.SummerFaeAI xSummer = xBag.xSummerFae;
                Behaviours.AutumnFaeAI xAutumn = xBag.xAutumnFae;
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 3000),
                    host.Run(g => xSummer.enCurrentAction + " " + xAutumn.enCurrentAction + "; player " + g.xLocalPlayer.xEntity.xTransform.v2Pos));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));

                foreach (Behaviours.EnemyBehaviour xFae in new Behaviours.EnemyBehaviour[] { xSummer, xAutumn })
                {
                    // Set-up: the fae is caught still in a cast, the player set below it, facing it.
                    Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || (xFae == xSummer ? xSummer.enCurrentAction == Behaviours.SummerFaeAI.Action.RootAttack
                        || xSummer.enCurrentAction == Behaviours.SummerFaeAI.Action.ThornSpawn : xAutumn.enCurrentAction == Behaviours.AutumnFaeAI.Action.TornadoAttack), 6000),
                        host.Run(g => xSummer.enCurrentAction + " " + xAutumn.enCurrentAction + " " + xFae.xOwner.xTransform.v2Pos));
                    // The fae flies on: the player is set below it again, facing it, before each of up to six swings (a root or thorn
                    // that hits the player knocks it off and turns it).
                    for (int i = 0; i < 6 && !host.Run(g => xFae.xOwner.bDefeated); i++)
                    {
                        // The swing waits until the player stands free (a root or tornado that caught it holds it and takes its keys,
                        // and the tornado's throw ends in a pose no key cancels) and the fae takes hits (the autumn fae's blow takes none).
                        host.FramesUntil(g => g.xStolenInput == null && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4
                            && xFae.xOwner.xCollisionComponent.IsGroupActive(CollisionComponent.ColliderGroup.Combat), 600);
                        bool bAutumnTakesHits = host.Run(g =>
                        {
                            xFae.xOwner.xBaseStats.iHP = 1;
                            g.xLocalPlayer.xEntity.xTransform.v2Pos = xFae.xOwner.xTransform.v2Pos + new Vector2(0, 20);
                            // Set-up: the autumn fae is held still and takes no hits until the summer fae's swing is over. The swing
                            // hits for some 30 frames, on past the summer fae's fall, and the autumn fae flying into it fell with it.
                            bool bTakesHits = xAutumn.xOwner.xCollisionComponent.IsGroupActive(CollisionComponent.ColliderGroup.Combat);
                            if (xFae == xSummer)
                            {
                                xAutumn.bActive = false;
                                xAutumn.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                            }
                            return bTakesHits;
                        });
                        host.Press(Keys.Up);
                        host.Press(Keys.Z);
                        host.FramesUntil(g => xFae.xOwner.bDefeated, 30);
                        if (xFae == xSummer)
                        {
                            host.FramesUntil(g => !g.xLocalPlayer.xEntity.xAttackPhase.bInAttackPhase, 60);
                            host.Run(g =>
                            {
                                if (bAutumnTakesHits)
                                    xAutumn.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                                xAutumn.bActive = true;
                                return 0;
                            });
                        }
                    }
                    Assert.True(host.Run(g => xFae.xOwner.bDefeated));
                    if (xFae == xSummer)
                        Assert.True(host.Run(g => xAutumn.xOwner.xBaseStats.iHP == 1 && !xAutumn.xOwner.bDefeated),
                            host.Run(g => xAutumn.xOwner.xBaseStats.iHP + " " + xAutumn.xOwner.bDefeated + " " + Vector2.Distance(xSummer.xOwner.xTransform.v2Pos, xAutumn.xOwner.xTransform.v2Pos)));
                }
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xLevelMaster.xZoningHelper.bDisallowZoning, 600));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
