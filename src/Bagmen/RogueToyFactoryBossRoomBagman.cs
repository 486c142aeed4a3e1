/*
 * Runs the boss refight room for the toy machine. It builds rail switches, levers, warning lamps,
 * candy bars and colliders when added, then on every frame drives two state machines. iPhase
 * spawns gift-box waves and bomb attacks. iState sets switch layouts and sends five-car trains
 * down the rails toward (312, 156), where each arriving train damages the boss. Only non-client
 * roles advance phases, pick patterns and deal boss damage; they pass these decisions on as
 * numbered instructions, which OnInstruction applies, and Update calls it directly for some of
 * them. When the boss's HP reaches zero the fight stops, the other enemies are killed and a
 * victory trigger fires 60 frames later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class RogueToyFactoryBossRoomBagman : ToyFactoryTrainStuffBagman
    {
        /// <summary>Named OnInstruction IDs used by the boss refight.</summary>
        public enum ToyMachineBossScript : byte { BigTable_AddRailLine = 19 }
        /// <summary>
        /// Frame counter shared by the train machine and the victory delay. States 1 and 3 read it
        /// modulo 900 (15 * 60), so each round's schedule repeats every 900 frames, and every
        /// change of iState resets or sets it.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Lever patterns 0 to 3 already picked in the current cycle. It is cleared after the
        /// fourth pick, so each pattern comes up once per cycle of four lever rounds.
        /// </summary>
        private List<int> liUsedPatterns = new List<int>();
        /// <summary>
        /// Last pattern picked, which is excluded from the next pick so no pattern repeats back to
        /// back, even across a cycle boundary. The starting value -1 excludes nothing.
        /// </summary>
        private int iPreviousPattern = -1;
        /// <summary>
        /// Pattern of the current round. Values 0 and 1 launch trains from the left entry (x 129),
        /// and 2 and 3 from the right entry (x 497). OnInstruction maps 5 and 6 back to 1 and 2
        /// before storing them.
        /// </summary>
        private int iNextPattern;
        /// <summary>
        /// The five levers made in OnAdd. OnInstruction reads lxSwitches[i] and flips lever i for i
        /// from 0 to 4, so both lists must keep the order in which OnAdd adds them.
        /// </summary>
        public List<SoG.TrainSwitchLever> lxTrainSwitchLevers = new List<SoG.TrainSwitchLever>();
        /// <summary>
        /// Update reads xBoss.xOwner on every frame once iState has left -10, so it must be set
        /// before then.
        /// </summary>
        public Behaviours.EnragedToyMachineAI xBoss;
        private int iSpawnCounter;

        /// <summary>
        /// Y of the horizontal bomb row. Each bomb lands between 8 pixels above and 7 pixels below
        /// it.
        /// </summary>
        private int iBombFallY = 275;
        /// <summary>
        /// Direction of the bomb row: 1 places bombs from x 70 going right, and any other value
        /// from x 580 going left. Both directions cover the same 35 columns.
        /// </summary>
        private int iBombFallDirection = 1;
        /// <summary>
        /// Train machine state: -10 inert, 0 idle, 1 lever round being set up, 2 trains running, 3
        /// automatic round with the levers hidden and locked. Update returns before any of its own
        /// changes while the value is -10, so only OnInstruction (5, 6, 9 or 19) can move it off
        /// -10.
        /// </summary>
        private int iState = -10;

        /// <summary>
        /// Set while a bomb row is being laid, and cleared by Update after the 35th bomb. Several
        /// phase exits wait for it to be false.
        /// </summary>
        public bool bBombsActive;
        /// <summary>
        /// Frame count within the current row. Bombs drop on even values, so a full row spans
        /// counts 0 to 68.
        /// </summary>
        private int iBombCycleCounter;
        /// <summary>
        /// Set while a scatter volley is dropping. Bombs fall on even values of
        /// iScatterBombCounter, and their index is that value halved.
        /// </summary>
        public bool bScatterBombsActive;
        private int iScatterBombAmount;
        private int iScatterBombCounter;

        /// <summary>
        /// True once a train of the current round has reached the boss. Non-client roles reset it
        /// during each round's setup.
        /// </summary>
        private bool bHitThisTime;
        /// <summary>
        /// Number of rounds in which a train reached the boss. Each one takes 60 frames off the
        /// wait before state-1 trains launch.
        /// </summary>
        private int iTrainHits;
        /// <summary>
        /// Fight phase, advanced only by non-client roles. Phases 0, 1 and 3 open the fight, phase
        /// 10 raises the levers, and phases 11 to 14 then repeat in a loop until the boss dies.
        /// </summary>
        private int iPhase;
        /// <summary>
        /// Count of gift-box waves spawned. The opening phases compare it so each wave spawns once
        /// and each exit waits for its wave.
        /// </summary>
        private int iSpawnedWaves;
        /// <summary>
        /// Frames since the current phase began. It is set to 0 on each phase change, or to 1 by
        /// instruction 1.
        /// </summary>
        private int iPhaseCounter;
        /// <summary>
        /// Lamps above the two train entries. Animation 1 marks the side of the next round and 0
        /// means off; state 1 places its arrow effects under the lamp that is not on 0.
        /// </summary>
        private SoG.SortedAnimated xLeftLamp, xRightLamp;

        /// <summary>
        /// Damage dealt to the boss by each train that reaches (312, 156). It is applied only on
        /// non-client roles.
        /// </summary>
        public int iTrainDamage = 2000;

        /// <summary>
        /// Full-screen 640 by 360 white overlay. The defeat sequence raises and lowers its alpha,
        /// and instruction 17 unregisters it.
        /// </summary>
        private SoG.RenderComponent xColorOverlayWhite;

        /// <summary>
        /// Four candy-bar effects below the boss. They are created only when the
        /// EnragedToyMachineMiddleAddedNetwork flag is not set; otherwise the list stays empty and
        /// every loop over it does nothing.
        /// </summary>
        private List<SoG.SortedAnimated> lxCandyBarsBot = new List<SoG.SortedAnimated>();

        /// <summary>
        /// Registered in OnAdd under the same flag condition as the candy bars. Instruction 16
        /// unregisters both and registers two smaller boxes in their place.
        /// </summary>
        private SoG.Collider colBottomCollider = new SoG.BoxCollider(new Rectangle(276, 327, 90, 33));
        private SoG.Collider colBossBody = new SoG.BoxCollider(new Rectangle(236, 103, 146, 59));

        /// <summary>
        /// Lower rail switches that have no lever. OnInstruction sets them by calling Switch on
        /// them directly.
        /// </summary>
        private SwitchRail xLeftSwitch, xRightSwitch;

        /// <summary>
        /// Builds the room: candy bars and colliders (flag permitting), the overlay, the lamps,
        /// five lever-driven switches, the two lower switches and eight static rail pieces.
        /// OnInstruction depends on the order of the lxSwitches adds: the five lever switches
        /// first, then right and left lower switches.
        /// </summary>
        public override void OnAdd()
        {
            if (!SoG.Program.game.xGameSessionData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.EnragedToyMachineMiddleAddedNetwork))
            {
                for (int i = 0; i < 4; i++)
                {
                    lxCandyBarsBot.Add(SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(302 + 11 * i, 345), SoG.SortedAnimated.SortedAnimatedEffects._Blocks_Polka,
                        SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)));
                    lxCandyBarsBot[i].xRenderComponent.AsAnimated().SwitchAnimation(3);
                }
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colBottomCollider);
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colBossBody);
            }
            // Leaves each bar that was just created on animation 0. When the flag is set the list
            // is empty and the loop does nothing.
            foreach (SoG.SortedAnimated xAnim in lxCandyBarsBot)
            {
                xAnim.xRenderComponent.AsAnimated().SwitchAnimation(0);
            }

            // An alpha of 0 keeps the overlay invisible until the defeat fade raises it.
            xColorOverlayWhite = new SoG.OverlayRenderComponent(new Microsoft.Xna.Framework.Rectangle(0, 0, 640, 360), Color.White);
            xColorOverlayWhite.fAlpha = 0;
            SoG.Program.game.xRenderMaster.RegisterAboveSorted(xColorOverlayWhite);

            xLeftLamp = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(129, 90), SoG.SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_WarningLamp,
                SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xRightLamp = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(496, 89), SoG.SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_WarningLamp,
                SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            
            xLeftLamp.xRenderComponent.fVirtualHeight = xRightLamp.xRenderComponent.fVirtualHeight = 30;
            // One engine and one cart are built and their render components unregistered straight
            // away; neither is added to lxTrains.
            new Train(Vector2.Zero, Vector2.Zero, 0, Train.GraphicType.Cart01).xRenderComponent.Unregister();
            new Train(Vector2.Zero, Vector2.Zero, 0, Train.GraphicType.Engine01).xRenderComponent.Unregister();

            // Each block adds a switch, then a TrainSwitchLever bound to that switch and to
            // lxTrains. The lever is unlocked but starts lowered: hidden animation 8 or 9, virtual
            // height -20 and every collider group off. Its collision stays off until phase 10 or
            // the setup of a state-1 round turns it on.
            lxSwitches.Add(new SwitchRail(new Vector2(122, 230), 2));
            SoG.TrainSwitchLever xLever = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.TrainSwitchLever2, new Vector2(108, 220)) as SoG.TrainSwitchLever;
            xLever.SetInfo(lxSwitches[lxSwitches.Count - 1], lxTrains);
            xLever.bUnlocked = true;
            xLever.xRenderComponent.SwitchAnimation(8);
            xLever.xRenderComponent.fVirtualHeight = -20;
            xLever.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
            lxTrainSwitchLevers.Add(xLever);


            lxSwitches.Add(new SwitchRail(new Vector2(190, 232), 0));
            xLever = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.TrainSwitchLever2, new Vector2(197, 220)) as SoG.TrainSwitchLever;
            xLever.SetInfo(lxSwitches[lxSwitches.Count - 1], lxTrains);
            xLever.bUnlocked = true;
            xLever.xRenderComponent.SwitchAnimation(9);
            xLever.xRenderComponent.fVirtualHeight = -20;
            xLever.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
            lxTrainSwitchLevers.Add(xLever);

            lxSwitches.Add(new SwitchRail(new Vector2(305, 181), 2));
            xLever = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.TrainSwitchLever2, new Vector2(312, 207)) as SoG.TrainSwitchLever;
            xLever.SetInfo(lxSwitches[lxSwitches.Count - 1], lxTrains);
            xLever.bUnlocked = true;
            xLever.xRenderComponent.SwitchAnimation(8);
            xLever.xRenderComponent.fVirtualHeight = -20;
            xLever.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
            lxTrainSwitchLevers.Add(xLever);

            lxSwitches.Add(new SwitchRail(new Vector2(420, 232), 0));
            xLever = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.TrainSwitchLever2, new Vector2(427, 220)) as SoG.TrainSwitchLever;
            xLever.SetInfo(lxSwitches[lxSwitches.Count - 1], lxTrains);
            xLever.bUnlocked = true;
            xLever.xRenderComponent.SwitchAnimation(9);
            xLever.xRenderComponent.fVirtualHeight = -20;
            xLever.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
            lxTrainSwitchLevers.Add(xLever);

            lxSwitches.Add(new SwitchRail(new Vector2(489, 230), 2));
            xLever = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.TrainSwitchLever2, new Vector2(517, 220)) as SoG.TrainSwitchLever;
            xLever.SetInfo(lxSwitches[lxSwitches.Count - 1], lxTrains);
            xLever.bUnlocked = true;
            xLever.xRenderComponent.SwitchAnimation(8);
            xLever.xRenderComponent.fVirtualHeight = -20;
            xLever.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
            lxTrainSwitchLevers.Add(xLever);

            // Added right then left, after the five lever switches. No lever is bound to them.
            xRightSwitch = new SwitchRail(new Vector2(420, 293), 2);
            lxSwitches.Add(xRightSwitch);
            xLeftSwitch = new SwitchRail(new Vector2(190, 294), 2);
            lxSwitches.Add(xLeftSwitch);

            // The remaining eight pieces are marked bIsStatic.
            lxSwitches.Add(new SwitchRail(new Vector2(86, 232), 0));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;
            lxSwitches.Add(new SwitchRail(new Vector2(87, 295), 3));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;

            lxSwitches.Add(new SwitchRail(new Vector2(252, 294), 2));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;

            lxSwitches.Add(new SwitchRail(new Vector2(252, 183), 0));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;

            lxSwitches.Add(new SwitchRail(new Vector2(527, 231), 1));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;

            lxSwitches.Add(new SwitchRail(new Vector2(527, 293), 2));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;

            lxSwitches.Add(new SwitchRail(new Vector2(360, 294), 3));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;

            lxSwitches.Add(new SwitchRail(new Vector2(359, 182), 1));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;
        }

        /// <summary>
        /// Raises the levers only when lever 0 is on a hidden animation (above 5). If lever 0 is
        /// already up, no lever changes and no sound plays. Each lever's raise animation, 5 or 4,
        /// is chosen from byAnimationDirection of its current animation, and its height returns to
        /// 0.
        /// </summary>
        public void ShowLevers()
        {
            if (lxTrainSwitchLevers[0].xRenderComponent.iActiveAnimation > 5)
            {
                SoG.Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_Flaps_A");
                foreach (SoG.TrainSwitchLever xLever in lxTrainSwitchLevers)
                {
                    if (xLever.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                        xLever.xRenderComponent.SwitchAnimation(5);
                    else
                        xLever.xRenderComponent.SwitchAnimation(4);
                    xLever.xRenderComponent.fVirtualHeight = 0;
                }
            }
        }

        /// <summary>
        /// Lowers each lever whose animation is below 8, picking 7 or 6 by direction and dropping
        /// it to height -20. Levers already on 8 or 9 are left alone.
        /// </summary>
        public void HideLevers()
        {
            foreach (SoG.TrainSwitchLever xLever in lxTrainSwitchLevers)
            {
                if (xLever.xRenderComponent.iActiveAnimation < 8)
                {
                    if (xLever.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                        xLever.xRenderComponent.SwitchAnimation(7);
                    else
                        xLever.xRenderComponent.SwitchAnimation(6);
                    xLever.xRenderComponent.fVirtualHeight = -20;
                }
            }
        }

        /// <summary>
        /// bVictory records that Victory() ran. iBossDefeatState drives the white fade (1 fades in
        /// over 120 frames, 2 holds, 3 fades out over 60 frames, 4 is done), and iBossDefeatCounter
        /// counts its frames.
        /// </summary>
        private bool bVictory;
        private int iBossDefeatState;
        private int iBossDefeatCounter;

        /// <summary>
        /// Marks the win and resets iCounter so Update can count 60 frames to the victory trigger.
        /// Both lamps go off and the boss switches to animation 1. Non-client roles call it from
        /// Update; instruction 13 also calls it.
        /// </summary>
        private void Victory()
        {
            bVictory = true;
            iCounter = 0;
            xLeftLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
            xRightLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);

            xBoss.xOwner.xRenderComponent.SwitchAnimation(1);
        }

        /// <summary>
        /// Runs once per frame. After base.Update it plays the defeat fade, handles boss death,
        /// lays bomb rows and scatter bombs, advances the phase machine on non-client roles, and
        /// then runs the train machine for iState 1 to 3.
        /// </summary>
        public override void Update()
        {
            // While iState is still -10, even base.Update is skipped.
            if (iState == -10)
                return;
            base.Update();

            // The counter keeps rising in every defeat state above 0; states 2 and 4 change
            // nothing else.
            if (iBossDefeatState > 0)
            {
                iBossDefeatCounter++;
                if (iBossDefeatState == 1)
                {
                    // Alpha is counter / 120, so it is 0.5 at frame 60 and 1 at frame 120, when
                    // the state moves to 2 and the screen stays white.
                    xColorOverlayWhite.fAlpha = iBossDefeatCounter / 120f;
                    if (iBossDefeatCounter == 120)
                    {
                        iBossDefeatState = 2;
                    }
                }


                if (iBossDefeatState == 3)
                {
                    // Instruction 15 resets the counter before this fade. Alpha is 1 - counter /
                    // 60, so it is 0.5 after 30 frames.
                    xColorOverlayWhite.fAlpha = 1f - iBossDefeatCounter / 60f;
                    if (iBossDefeatCounter == 60)
                    {
                        iBossDefeatState = 4;
                    }
                }
            }


            // Once the boss has no HP, this block runs and returns on every frame, so bombs,
            // phases and trains all stop for the rest of the fight.
            if (xBoss.xOwner.xBaseStats.iHP <= 0)
            {
                // Victory() resets iCounter, so the trigger fires once, on the 60th frame after
                // it.
                if (bVictory)
                {
                    iCounter++;
                    if (iCounter == 60)
                    {
                        SoG.Program.game._Trigger_HandleTriggerEvent(SoG.FlagCodex.FlagID.RogueToyFactoryBossVictory);
                    }
                }
                if (!bVictory)
                {
                    // Only non-client roles call Victory here and send instruction 13. Clients
                    // start their own trigger countdown when that instruction calls Victory().
                    if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        Victory();
                        SendNetworkInstruction(13);

                        // Every other active enemy takes 9999 damage, or 99999 in the base-level
                        // refight zone.
                        for (int i = 0; i < SoG.Program.game.xEntityMaster.lxActiveEnemies.Count; i++)
                        {
                            if (SoG.Program.game.xEntityMaster.lxActiveEnemies[i] != xBoss.xOwner)
                            {
                                int iKillDamage = 9999;
                                if (SoG.CAS.CurrentZone == SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel)
                                    iKillDamage = 99999;
                                SoG.Program.game._Enemy_TakeArbitraryDamage(SoG.Program.game.xEntityMaster.lxActiveEnemies[i], iKillDamage, 0, new SoG.AttackPhase(this));
                            }
                        }
                    }
                }

                return;
            }

            iCounter++;
            iSpawnCounter++;
            // Boss HP as a fraction of max; for example, 1800 of 2000 gives 0.9. Phase exits
            // compare it with 0.95 and 0.9, and phase 3 compares it with 0.8.
            float fPercentHP = xBoss.xOwner.xBaseStats.iHP / (float)xBoss.xOwner.xBaseStats.iMaxHP;

            if (bBombsActive)
            {
                // One bomb falls every other frame. For index n the x is 70 + 15n going right or
                // 580 - 15n going left, so n = 34 gives 580 or 70. That bomb is the last, making
                // 35 bombs per row.
                if (iBombCycleCounter % 2 == 0)
                {
                    int iNum = iBombCycleCounter / 2;
                    int iX;
                    if (iBombFallDirection == 1)
                        iX = 70 + 15 * iNum;
                    else
                        iX = 580 - 15 * iNum;

                    // Next(16) returns 0 to 15, which puts the bomb from 8 above to 7 below
                    // iBombFallY. In the refight zone each bomb adds the boss's ATK as extra
                    // damage.
                    SoG.Bomb xBomb = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.Bomb, new Vector2(iX, iBombFallY - 8 + SoG.CAS.RandomInLogic.Next(16))) as SoG.Bomb;
                    xBomb.SetInfo_Fall(180, 100);
                    if (SoG.CAS.CurrentZone == SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel)
                        xBomb.iExtraDamage = xBoss.xOwner.xBaseStats.iATK;

                    if (iNum == 34)
                    {
                        bBombsActive = false;
                    }
                }
                iBombCycleCounter++;
            }

            if (bScatterBombsActive)
            {
                if (iScatterBombCounter % 2 == 0)
                {
                    int iBombIndex = iScatterBombCounter / 2;

                    // Positions are random within x 66 to 585 and y 120 to 326.
                    Vector2 v2Pos = new Vector2(66 + SoG.CAS.RandomInLogic.Next(520),
                        120 + SoG.CAS.RandomInLogic.Next(207));

                    SoG.Bomb xBomb = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.Bomb,
                        v2Pos) as SoG.Bomb;
                    xBomb.SetInfo_Fall(180, 100);                    
                    if (SoG.CAS.CurrentZone == SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel)
                        xBomb.iExtraDamage = xBoss.xOwner.xBaseStats.iATK;

                    // The stop check is an equality made after the spawn, so an amount of 10 drops
                    // indices 0 through 10, which is eleven bombs.
                    if (iBombIndex == iScatterBombAmount)
                    {
                        bScatterBombsActive = false;
                    }
                }
                iScatterBombCounter++;
            }

            if (iPhase == -1)
            {
                iPhaseCounter++;
                if (iPhaseCounter % 600 == 60)
                {
                    bBombsActive = true;
                    iBombFallY = (int) SoG.Program.game.xLocalPlayer.xEntity.xTransform.v2Pos.Y;
                    iBombFallDirection = SoG.CAS.RandomInLogic.Next(2);
                    iBombCycleCounter = 0;
                }
            }

            // Phase timing, waves, attacks and phase changes are decided only off the Client role.
            // The Prepare methods and OnInstruction carry them across the network.
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                // Phase 0 waits for xBoss.bActive. Its one wave spawns at frame 60: two ranged
                // boxes, plus a melee box with more than two players and a ranged box with more
                // than three, so four players face four boxes.
                if (iPhase == 0 && xBoss.bActive)
                {
                    iPhaseCounter++;
                    if (iPhaseCounter == 60 && iSpawnedWaves == 0)
                    {
                        iSpawnedWaves++;
                        List<SoG.EnemyCodex.EnemyTypes> lxSpawnTypes = new List<SoG.EnemyCodex.EnemyTypes>(){SoG.EnemyCodex.EnemyTypes.GiftBoxRanged, SoG.EnemyCodex.EnemyTypes.GiftBoxRanged};
                        if (SoG.CAS.NumberOfPlayers > 2)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxMelee);
                        if (SoG.CAS.NumberOfPlayers > 3)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged);

                        PreparePackageSpawn(lxSpawnTypes.ToArray());
                    }
                    // Moves to phase 1 no sooner than frame 450, once the wave is out and the boss
                    // is below 95% HP or only one active enemy is left.
                    if (iPhaseCounter >= 450 && iSpawnedWaves == 1 && (fPercentHP < 0.95f ||
                        SoG.Program.game.xEntityMaster.lxActiveEnemies.Count == 1))
                    {
                        iPhase = 1;
                        iPhaseCounter = 0;
                    }
                }
                else if (iPhase == 1)
                {
                    iPhaseCounter++;
                    // Phase 1 wave at frame 30: two ranged and two melee boxes, plus ranged, melee
                    // and ranged for the second, third and fourth player, giving 4 to 7 boxes.
                    if (iPhaseCounter == 30 && iSpawnedWaves == 1)
                    {
                        iSpawnedWaves++;
                        List<SoG.EnemyCodex.EnemyTypes> lxSpawnTypes = new List<SoG.EnemyCodex.EnemyTypes>() { SoG.EnemyCodex.EnemyTypes.GiftBoxRanged, SoG.EnemyCodex.EnemyTypes.GiftBoxRanged, SoG.EnemyCodex.EnemyTypes.GiftBoxMelee, SoG.EnemyCodex.EnemyTypes.GiftBoxMelee };
                        if (SoG.CAS.NumberOfPlayers > 1)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged);
                        if (SoG.CAS.NumberOfPlayers > 2)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxMelee);
                        if (SoG.CAS.NumberOfPlayers > 3)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged);

                        PreparePackageSpawn(lxSpawnTypes.ToArray());
                    }

                    // The attack period is 300 frames, or 200 at DifficultySetting 3 or more.
                    // Forty frames before each multiple the funnel winds up with a random
                    // direction, and on the multiple a bomb row starts. With 200, the wind-up is
                    // at 160 and the row at 200, then 360 and 400. The counter is already 1 on the
                    // first checked frame, so the first row comes a full period in.
                    int iSpawnCD = 300 - (SoG.CAS.DifficultySetting >= 3 ? 100 : 0);

                    if (iPhaseCounter % iSpawnCD == iSpawnCD - 40)
                    {
                        PrepareBombSpawn(SoG.CAS.RandomInLogic.Next(2));
                    }
                    if (iPhaseCounter % iSpawnCD == 0)
                    {
                        List<SoG.WorldActor> lxPlayers = SoG.Program.game._Enemy_GetTargetList(xBoss, true);
                        if (lxPlayers.Count > 0)
                        {
                            // The barrage row follows the first target returned for the boss. If
                            // the list is empty, no barrage starts.
                            bBombsActive = true;
                            iBombFallY = (int) lxPlayers[0].xTransform.v2Pos.Y;
                            iBombFallDirection = xBoss.iBombShootDirection;
                            iBombCycleCounter = 0;
                        }
                    }

                    // Phase 1 ends only with no bomb row running, the funnel back on animation 0,
                    // more than 180 frames gone and the second wave out. The boss must also be
                    // below 90% HP, or only one enemy may remain.
                    if (bBombsActive == false)
                    {
                        if (xBoss.xFunnel.xRenderComponent.AsAnimated().iActiveAnimation == 0)
                        {
                            if (iPhaseCounter > 180)
                            {
                                if (iSpawnedWaves == 2)
                                {
                                    if (fPercentHP < 0.9f || SoG.Program.game.xEntityMaster.lxActiveEnemies.Count == 1)
                                    {
                                        // Jumps straight to phase 3 and raises iSpawnedWaves to 3,
                                        // the count phase 3 needs for its wave. iState 3 starts
                                        // the automatic train rounds.
                                        iPhase = 3;
                                        iCounter = 0;
                                        iPhaseCounter = 0;
                                        iState = 3;
                                        iSpawnedWaves++;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (iPhase == 2)
                {
                    iPhaseCounter++;
                    if (iPhaseCounter == 30 && iSpawnedWaves == 2)
                    {
                        iSpawnedWaves++;
                        List<SoG.EnemyCodex.EnemyTypes> lxSpawnTypes = new List<SoG.EnemyCodex.EnemyTypes>() { SoG.EnemyCodex.EnemyTypes.GiftBoxRanged, SoG.EnemyCodex.EnemyTypes.GiftBoxRanged, SoG.EnemyCodex.EnemyTypes.GiftBoxMelee, SoG.EnemyCodex.EnemyTypes.GiftBoxMelee };
                        if (SoG.CAS.NumberOfPlayers > 1)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxMelee);
                        if (SoG.CAS.NumberOfPlayers > 2)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged);
                        if (SoG.CAS.NumberOfPlayers > 3)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxMelee);

                        PreparePackageSpawn(lxSpawnTypes.ToArray());
                    }
                    if (SoG.Program.game.xEntityMaster.lxActiveEnemies.Count > 1)
                    {
                        if (iPhaseCounter % 360 == 320)
                        {
                            PrepareBombSpawn(SoG.CAS.RandomInLogic.Next(2));
                        }
                        if (iPhaseCounter % 360 == 0)
                        {
                            bBombsActive = true;
                            iBombFallY = (int)SoG.Program.game.xLocalPlayer.xEntity.xTransform.v2Pos.Y;
                            iBombFallDirection = xBoss.iBombShootDirection;
                            iBombCycleCounter = 0;
                        }
                    }

                    if (bBombsActive == false)
                    {
                        if (xBoss.xFunnel.xRenderComponent.AsAnimated().iActiveAnimation == 0)
                        {
                            if (iPhaseCounter > 180)
                            {
                                if (iSpawnedWaves == 3)
                                {
                                    if (fPercentHP < 0.85f || SoG.Program.game.xEntityMaster.lxActiveEnemies.Count == 1)
                                    {
                                        iPhase = 3;
                                        iPhaseCounter = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (iPhase == 3)
                {
                    // Phase 3 wave at frame 30 raises the count to 4. It has one ranged and two
                    // melee boxes, plus ranged, melee and ranged for extra players, giving 3 to 6
                    // boxes.
                    iPhaseCounter++;
                    if (iPhaseCounter == 30 && iSpawnedWaves == 3)
                    {
                        iSpawnedWaves++;
                        List<SoG.EnemyCodex.EnemyTypes> lxSpawnTypes = new List<SoG.EnemyCodex.EnemyTypes>() { SoG.EnemyCodex.EnemyTypes.GiftBoxRanged, SoG.EnemyCodex.EnemyTypes.GiftBoxMelee, SoG.EnemyCodex.EnemyTypes.GiftBoxMelee };
                        if (SoG.CAS.NumberOfPlayers > 1)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged);
                        if (SoG.CAS.NumberOfPlayers > 2)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxMelee);
                        if (SoG.CAS.NumberOfPlayers > 3)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged);

                        PreparePackageSpawn(lxSpawnTypes.ToArray());
                    }

                    if (SoG.Program.game.xEntityMaster.lxActiveEnemies.Count > 1)
                    {
                        // While adds remain, scatter volleys repeat every 340 frames, or 240 at
                        // DifficultySetting 3 or more. The boss readies ten bombs 40 frames early,
                        // and the drop starts on each multiple.
                        int iSpawnCD = 340 - (SoG.CAS.DifficultySetting >= 3 ? 100 : 0);
                        if (iPhaseCounter % iSpawnCD == iSpawnCD - 40)
                        {
                            PrepareScatterBombSpawn(10);
                        }
                        if (iPhaseCounter % iSpawnCD == 0)
                        {
                            bScatterBombsActive = true;
                            iScatterBombCounter = 0;
                            iScatterBombAmount = 10;
                        }
                    }


                    // Below 80% HP every other active enemy takes 9999 damage, on each frame the
                    // condition holds.
                    if (fPercentHP < 0.8f && SoG.Program.game.xEntityMaster.lxActiveEnemies.Count > 1)
                    {
                        for (int i = 0; i < SoG.Program.game.xEntityMaster.lxActiveEnemies.Count; i++)
                        {
                            if (SoG.Program.game.xEntityMaster.lxActiveEnemies[i] != xBoss.xOwner)
                                SoG.Program.game._Enemy_TakeArbitraryDamage(SoG.Program.game.xEntityMaster.lxActiveEnemies[i], 9999, 0, new SoG.AttackPhase(this));
                        }
                    }

                    // Once the adds are gone and more than 180 frames have passed, the train
                    // rounds stop (iState 0); a server tells clients with instruction 9.
                    if (SoG.Program.game.xEntityMaster.lxActiveEnemies.Count == 1 && iPhaseCounter > 180)
                    {
                        iState = 0;
                        if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                        {
                            SendNetworkInstruction(9);
                        }
                    }

                    // Moves to the lever phase once no trains remain, no volley is running, the
                    // funnel is idle, the counter is past 180 within its 340-frame cycle, all four
                    // waves are out and one enemy is left.
                    if (lxTrains.Count == 0 && bScatterBombsActive == false)
                    {
                        if (xBoss.xFunnel.xRenderComponent.AsAnimated().iActiveAnimation == 0)
                        {
                            if (iPhaseCounter % 340 > 180)
                            {
                                if (iSpawnedWaves == 4)
                                {
                                    if (SoG.Program.game.xEntityMaster.lxActiveEnemies.Count == 1)
                                    {
                                        iPhase = 10;
                                        iPhaseCounter = 0;
                                        iState = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (iPhase == 10)
                {
                    // At frame 120 the levers rise. The local OnInstruction(1) switches to phase
                    // 11 with counter 1, and the loop after it turns on lever collision in the
                    // same frame.
                    iPhaseCounter++;
                    if (iPhaseCounter == 120)
                    {
                        ShowLevers();
                        OnInstruction(1);
                        SendNetworkInstruction(1);

                        for (int i = 0; i < lxTrainSwitchLevers.Count; i++)
                        {
                            lxTrainSwitchLevers[i].xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                        }
                    }
                }
                else if (iPhase == 11)
                {
                    // Starts a lever round (iState 1, iCounter 0) at frame 60. When that round's
                    // trains are all gone, the train machine moves on to phase 12.
                    iPhaseCounter++;
                    if (iPhaseCounter == 60)
                    {
                        iState = 1;
                        iCounter = 0;
                    }
                }
                else if (iPhase == 12)
                {
                    iPhaseCounter++;
                    if (iPhaseCounter == 30)
                    {
                        // Phases 12 and 14 raise iSpawnedWaves at frame 30 without comparing it.
                        // Phase 12 spawns two ranged and two melee boxes, plus melee, melee and
                        // ranged for the second, third and fourth player.
                        iSpawnedWaves++;
                        List<SoG.EnemyCodex.EnemyTypes> lxSpawnTypes = new List<SoG.EnemyCodex.EnemyTypes>() { SoG.EnemyCodex.EnemyTypes.GiftBoxRanged, SoG.EnemyCodex.EnemyTypes.GiftBoxRanged, SoG.EnemyCodex.EnemyTypes.GiftBoxMelee, SoG.EnemyCodex.EnemyTypes.GiftBoxMelee };
                        if (SoG.CAS.NumberOfPlayers > 1)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxMelee);
                        if (SoG.CAS.NumberOfPlayers > 2)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxMelee);
                        if (SoG.CAS.NumberOfPlayers > 3)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged);

                        PreparePackageSpawn(lxSpawnTypes.ToArray());
                    }

                    if (SoG.Program.game.xEntityMaster.lxActiveEnemies.Count > 1)
                    {
                        // Uses the same bomb-row timing as phase 1 with a 360-frame period, or 240
                        // at DifficultySetting 3 or more, and only while adds remain.
                        int iSpawnCD = 360 - (SoG.CAS.DifficultySetting >= 3 ? 120 : 0);

                        if (iPhaseCounter % iSpawnCD == iSpawnCD - 40)
                        {
                            PrepareBombSpawn(SoG.CAS.RandomInLogic.Next(2));
                        }
                        if (iPhaseCounter % iSpawnCD == 0)
                        {
                            List<SoG.WorldActor> lxPlayers = SoG.Program.game._Enemy_GetTargetList(xBoss, true);
                            if (lxPlayers.Count > 0)
                            {
                                bBombsActive = true;
                                iBombFallY = (int) lxPlayers[0].xTransform.v2Pos.Y;
                                iBombFallDirection = xBoss.iBombShootDirection;
                                iBombCycleCounter = 0;
                            }
                        }
                    }

                    // With no trains or bomb row left, the funnel idle, 180 frames gone and one
                    // enemy left, the fight moves to phase 13. Instruction 20 makes clients stop
                    // the train machine and destroy any trains.
                    if (lxTrains.Count == 0 && bBombsActive == false)
                    {
                        if (xBoss.xFunnel.xRenderComponent.AsAnimated().iActiveAnimation == 0)
                        {
                            if (iPhaseCounter > 180)
                            {
                                if (SoG.Program.game.xEntityMaster.lxActiveEnemies.Count == 1)
                                {
                                    iPhase = 13;
                                    iPhaseCounter = 0;
                                    iState = 0;
                                    SendNetworkInstruction(20);
                                }
                            }
                        }
                    }
                }
                else if (iPhase == 13)
                {
                    // Works like phase 11: a lever round starts at frame 60, and clearing it leads
                    // to phase 14.
                    iPhaseCounter++;
                    if (iPhaseCounter == 60)
                    {
                        iState = 1;
                        iCounter = 0;
                    }
                }
                else if (iPhase == 14)
                {
                    iPhaseCounter++;
                    if (iPhaseCounter == 30)
                    {
                        iSpawnedWaves++;
                        // Phase 14 wave: one ranged and three melee boxes, plus ranged, melee and
                        // ranged for extra players, giving 4 to 7 boxes.
                        List<SoG.EnemyCodex.EnemyTypes> lxSpawnTypes = new List<SoG.EnemyCodex.EnemyTypes>() { SoG.EnemyCodex.EnemyTypes.GiftBoxRanged, SoG.EnemyCodex.EnemyTypes.GiftBoxMelee, SoG.EnemyCodex.EnemyTypes.GiftBoxMelee, SoG.EnemyCodex.EnemyTypes.GiftBoxMelee };
                        if (SoG.CAS.NumberOfPlayers > 1)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged);
                        if (SoG.CAS.NumberOfPlayers > 2)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxMelee);
                        if (SoG.CAS.NumberOfPlayers > 3)
                            lxSpawnTypes.Add(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged);

                        PreparePackageSpawn(lxSpawnTypes.ToArray());
                    }

                    // The period drops to 220 at any DifficultySetting above 0, a lower threshold
                    // than the other phases use.
                    int iSpawnCD = 340 - (SoG.CAS.DifficultySetting > 0 ? 120 : 0);

                    if (SoG.Program.game.xEntityMaster.lxActiveEnemies.Count > 1)
                    {
                        if (iPhaseCounter % iSpawnCD == iSpawnCD-40)
                        {
                            PrepareScatterBombSpawn(10);
                        }
                        if (iPhaseCounter % iSpawnCD == 0)
                        {
                            bScatterBombsActive = true;
                            iScatterBombCounter = 0;
                            iScatterBombAmount = 10;
                        }
                    }


                    // Returns to phase 11, so phases 11 to 14 repeat until the boss dies. The exit
                    // needs counter % period above 180; with a period of 220 it can fire at frames
                    // 181 to 219 of each cycle.
                    if (lxTrains.Count == 0 && bScatterBombsActive == false)
                    {
                        if (xBoss.xFunnel.xRenderComponent.AsAnimated().iActiveAnimation == 0)
                        {
                            if (iPhaseCounter % iSpawnCD > 180)
                            {
                                if (SoG.Program.game.xEntityMaster.lxActiveEnemies.Count == 1)
                                {
                                    iPhase = 11;
                                    iPhaseCounter = 0;
                                    iState = 0;
                                    SendNetworkInstruction(20);
                                }
                            }
                        }
                    }
                }
            }

            // In idle state the phase logic has already run, and the train machine has nothing to
            // do.
            if (iState == 0)
                return;

            if (iState == 1)
            {
                const float fSpeed = 4;
                // The wait before state-1 trains launch shrinks by 60 frames per train hit and 30
                // per difficulty step, and never goes below 300. With two hits at modifier 1: 730
                // - 120 - 30 = 580 frames.
                int iLastTrainTimer = 730 - iTrainHits * 60 - 30 * SoG.CAS.DifficultyModifier;
                if (iLastTrainTimer < 300) iLastTrainTimer = 300;

                // Because 900 is a multiple of 10, this fires every 10 frames on every role and
                // drops a down-arrow under the lit lamp. With both lamps dark the arrow goes to
                // (-500, -500), far outside the room.
                if (iCounter % (15 * 60) % 10 == 0)
                {
                    Vector2 v2Pos = new Vector2(-500, -500);
                    if (xRightLamp.xRenderComponent.AsAnimated().iActiveAnimation != 0)
                        v2Pos = new Vector2(496, 118);
                    else if (xLeftLamp.xRenderComponent.AsAnimated().iActiveAnimation != 0)
                        v2Pos = new Vector2(129, 118);

                    SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._GUIEffects_ArrowDown,
                        new Vector2(0f, 1f), 30, 5, new Vector2(1f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fAlpha = 0.7f;
                }

                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    if (iCounter % (15 * 60) == 1) // new wagon setup
                    {
                        // Picks a pattern from 0 to 3 that is unused this cycle and not the last
                        // one. The candidate list can't be empty: the last pick stays in the used
                        // list until a clear, so k used patterns leave 4 - k choices, and a clear
                        // leaves three. For example, used {2} with last 2 leaves 0, 1 and 3.
                        List<int> liPossible = new List<int>();
                        for (int i = 0; i < 4; i++)
                        {
                            if (liUsedPatterns.Contains(i) == false && iPreviousPattern != i)
                                liPossible.Add(i);
                        }
                        iNextPattern = iPreviousPattern = liPossible[SoG.CAS.RandomInLogic.Next(liPossible.Count)];
                        liUsedPatterns.Add(iNextPattern);
                        // Applies the pattern locally (lamps, switch layout, raised levers), then
                        // sends instruction 5 so clients enter state 1 with iCounter 3. On a
                        // server OnInstruction also forwards instruction 0 with the pattern.
                        OnInstruction(0, iNextPattern);
                        SendNetworkInstruction(5);
                        // Clearing after the fourth pick starts a new cycle; iPreviousPattern
                        // still blocks an immediate repeat.
                        if (liUsedPatterns.Count == 4)
                            liUsedPatterns.Clear();


                        // Every lever is unlocked and made touchable again for the new round.
                        for (int i = 0; i < lxTrainSwitchLevers.Count; i++)
                        {
                            lxTrainSwitchLevers[i].bUnlocked = true;
                            lxTrainSwitchLevers[i].xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                        }

                        bHitThisTime = false;
                    }

                    // iLastTrainTimer is at least 300, which is under 900, so the launch comes
                    // before the modulo wraps. An engine and four carts leave y 0 at speed 4,
                    // heading straight down from x 129, or from x 497 for patterns 2 and 3. Each
                    // cart starts 20 pixels behind the car ahead.
                    if (iCounter % (15 * 60) == iLastTrainTimer)
                    {
                        Vector2 v2Position = new Vector2(129, 0);
                        if (iNextPattern >= 2)
                            v2Position.X = 497;

                        lxTrains.Add(new Train(v2Position, new Vector2(0f, 1f), fSpeed, Train.GraphicType.Engine01));
                        for (int i = 1; i < 5; i++)
                        {
                            lxTrains.Add(new Train(v2Position + new Vector2(0, -20 * i), new Vector2(0f, 1f), fSpeed, Train.GraphicType.Cart01));
                        }

                        // Resetting iCounter makes the next frame count as state 2's first
                        // (iCounter 1).
                        iCounter = 0;
                        iState = 2;
                    }
                }
            }

            else if (iState == 2)
            {
                // In the refight zone each train's attack gains the boss's ATK, once, on state 2's
                // first frame.
                if (iCounter == 1 && SoG.CAS.CurrentZone == SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    foreach (Train xTrain in lxTrains)
                    {
                        xTrain.xAttackPhase.xStats.iBaseDamage += xBoss.xOwner.xBaseStats.iATK;
                    }
                }

                for (int i = 0; i < lxTrains.Count; i++)
                    {
                        Train xTrain = lxTrains[i];

                        // A train arrives when it comes within one step (its fSpeed) of (312,
                        // 156). Each arrival is marked for destruction and explodes there, and off
                        // the Client role it deals iTrainDamage to the boss.
                        if (Vector2.Distance(xTrain.xTransform.v2Pos, new Vector2(312, 156)) < xTrain.fSpeed)
                        {
                            xTrain.bToBeDestroyed = true;

                            SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xTrain.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.ExplosionBombA, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));


                            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                            {
                                SoG.Program.game._Enemy_TakeDamage(xBoss.xOwner, iTrainDamage, 0, new SoG.AttackPhase(this));
                            }

                            System.Random rnd = SoG.Program.GetTheGame().randomInVisual;
                            Vector2 baseposition = new Vector2(312, 156);
                            // Five debris pieces burst from (312, 156). Each direction takes x in
                            // [-1, 1) and y in [-0.25, 1.75), with an exact zero vector replaced
                            // by (1, 0), and is then normalised. Speed is 1 to 5, life 60 to 84
                            // frames, and animation time warp 0.7 to 1.3.
                            for (int j = 0; j < 5; j++)
                            {
                                var vel = new Vector2((float)(-(double)1 + rnd.NextDouble() * 2), (float)(-(double)0.25 + rnd.NextDouble() * 2));
                                if (vel == Vector2.Zero)
                                {
                                    vel = new Vector2(1, 0);
                                }
                                vel = vel.SafeNormalized();
                                var key = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_ToyMachineBrass;
                                // Next(3) picks brass, metal or screw with equal chance.
                                int rand = SoG.CAS.RandomInVisual.Next(3);
                                if (rand == 1)
                                {
                                    key = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_ToyMachineMetal;
                                }
                                else if (rand == 2)
                                {
                                    key = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_ToyMachineScrew;
                                }
                                var time = (float)(rnd.NextDouble());
                                var sortedanim = (SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(baseposition, key,
                                                                                                                                    vel * (0.5f + (float)(SoG.Program.GetTheGame().randomInVisual.NextDouble() * 2)) * 2, 60 + (int)(25 * time), 25, (float)0.9, SoG.RenderMaster.SubRenderLayer.Unregistered)) as SoG.SortedAnimated);
                                ((sortedanim.xRenderComponent as SoG.AnimatedRenderComponent)).fAnimationTimeWarp = 0.7f + time * 0.6f;
                            }

                            // The first arrival of a round throws engine body, chimney and wheel
                            // pieces, using the same random direction but a speed factor of 1
                            // instead of 2. Later arrivals each throw one cart body, A or B at
                            // random.
                            if (bHitThisTime == false)
                            {
                                var key = SoG.SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_TrainEngineDeath_Body;
                                Vector2 vel = new Vector2((float)(-(double)1 + rnd.NextDouble() * 2), (float)(-(double)0.25 + rnd.NextDouble() * 2));
                                if (vel == Vector2.Zero)
                                {
                                    vel = new Vector2(1, 0);
                                }
                                vel = vel.SafeNormalized();
                                var time = (float)(SoG.CAS.RandomInVisual.NextDouble());
                                var sortedanim = (SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(xTrain.xTransform.v2Pos, key,
                                                                                                                                    vel * (0.5f + (float)(SoG.Program.GetTheGame().randomInVisual.NextDouble() * 2)) * 1, 60 + (int)(25 * time), 25, (float)0.9, SoG.RenderMaster.SubRenderLayer.Unregistered)) as SoG.SortedAnimated);
                                ((sortedanim.xRenderComponent as SoG.AnimatedRenderComponent)).fAnimationTimeWarp = 0.7f + time * 0.6f;


                                key = SoG.SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_TrainEngineDeath_Chimney;
                                vel = new Vector2((float)(-(double)1 + rnd.NextDouble() * 2), (float)(-(double)0.25 + rnd.NextDouble() * 2));
                                if (vel == Vector2.Zero)
                                {
                                    vel = new Vector2(1, 0);
                                }
                                vel = vel.SafeNormalized();
                                time = (float)(SoG.CAS.RandomInVisual.NextDouble());
                                sortedanim = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(xTrain.xTransform.v2Pos, key,
                                                                                                                                    vel * (0.5f + (float)(SoG.Program.GetTheGame().randomInVisual.NextDouble() * 2)) * 1, 60 + (int)(25 * time), 25, (float)0.9, SoG.RenderMaster.SubRenderLayer.Unregistered));
                                ((sortedanim.xRenderComponent as SoG.AnimatedRenderComponent)).fAnimationTimeWarp = 0.7f + time * 0.6f;


                                key = SoG.SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_TrainEngineDeath_Wheel;
                                vel = new Vector2((float)(-(double)1 + rnd.NextDouble() * 2), (float)(-(double)0.25 + rnd.NextDouble() * 2));
                                if (vel == Vector2.Zero)
                                {
                                    vel = new Vector2(1, 0);
                                }
                                vel = vel.SafeNormalized();
                                time = (float)(SoG.CAS.RandomInVisual.NextDouble());
                                sortedanim = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(xTrain.xTransform.v2Pos, key,
                                                                                                                                    vel * (0.5f + (float)(SoG.Program.GetTheGame().randomInVisual.NextDouble() * 2)) * 1, 60 + (int)(25 * time), 25, (float)0.9, SoG.RenderMaster.SubRenderLayer.Unregistered));
                                ((sortedanim.xRenderComponent as SoG.AnimatedRenderComponent)).fAnimationTimeWarp = 0.7f + time * 0.6f;
                            }
                            else
                            {
                                var key = SoG.SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_TrainCartDeath_BodyA;
                                int iRnd = SoG.CAS.RandomInVisual.Next(2);
                                if (iRnd == 1)
                                {
                                    key = SoG.SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_TrainCartDeath_BodyB;
                                }
                                Vector2 vel = new Vector2((float)(-(double)1 + rnd.NextDouble() * 2), (float)(-(double)0.25 + rnd.NextDouble() * 2));
                                if (vel == Vector2.Zero)
                                {
                                    vel = new Vector2(1, 0);
                                }
                                vel = vel.SafeNormalized();
                                var time = (float)(SoG.CAS.RandomInVisual.NextDouble());
                                var sortedanim = (SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(xTrain.xTransform.v2Pos, key,
                                                                                                                  vel * (0.5f + (float)(SoG.Program.GetTheGame().randomInVisual.NextDouble() * 2)) * 1, 60 + (int)(25 * time), 25, (float)0.9, SoG.RenderMaster.SubRenderLayer.Unregistered)) as SoG.SortedAnimated);
                                ((sortedanim.xRenderComponent as SoG.AnimatedRenderComponent)).fAnimationTimeWarp = 0.7f + time * 0.6f;
                            }

                            // Only the first arrival counts, so a five-car train adds at most one
                            // hit. Non-client roles raise iTrainHits and send instruction 18 so
                            // clients raise theirs too.
                            if (bHitThisTime == false)
                            {
                                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                                {
                                    iTrainHits++;
                                    SendNetworkInstruction(18);
                                }

                                bHitThisTime = true;
                            }
                        }
                    }

                // When no trains remain, lever collision goes off and both lamps go dark.
                // Non-client roles go on to state 3 with iCounter 0, while clients drop to state
                // 0.
                if (lxTrains.Count == 0)
                {
                    iCounter = 0;
                    iState = 3;
                    if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        iState = 0;
                    }

                    foreach (SoG.TrainSwitchLever xLever in lxTrainSwitchLevers)
                    {
                        xLever.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                    }
                    xLeftLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
                    xRightLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);

                    // After a lever round, phase 11 moves to 12 and 13 moves to 14. The return
                    // ends the frame, but iState stays 3, so automatic rounds run in the new phase
                    // until it sets iState 0.
                    if (iPhase == 11)
                    {
                        iPhaseCounter = 0;
                        iPhase = 12;
                        return;
                    }
                    if (iPhase == 13)
                    {
                        iPhaseCounter = 0;
                        iPhase = 14;
                        return;
                    }
                }
            }
            else if (iState == 3)
            {
                // A state-3 round has no lever play: the levers are hidden and locked, and the
                // switches are forced to a fixed layout.
                const float fSpeed = 4;
                int iLastTrainTimer = 200 - iTrainHits * 60 - 30 * SoG.CAS.DifficultyModifier;
                if (iLastTrainTimer < 60) iLastTrainTimer = 60;
                // Trains leave at frame 30 of each 900-frame cycle.
                iLastTrainTimer = 30;
                if (iCounter % (15 * 60) == 1 && SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    // Next(2) gives 0 or 1, so iNextPattern is 1 or 2 and OnInstruction receives 5
                    // or 6. That call darkens both lamps, sets one shared switch layout, keeps the
                    // levers down and stores 1 or 2 again. Pattern 1 launches from x 129 and
                    // pattern 2 from x 497. Instruction 6 puts clients into state 3 with iCounter
                    // 3.
                    iNextPattern = 1 + SoG.CAS.RandomInLogic.Next(2);
                    OnInstruction(0, 4 + iNextPattern);
                    SendNetworkInstruction(6);
                    bHitThisTime = false;
                }

                // Unlike in state 1, this launch runs on every role, each using its own
                // iNextPattern.
                if (iCounter % (15 * 60) == iLastTrainTimer)
                {

                    HideLevers();
                    for (int i = 0; i < lxTrainSwitchLevers.Count; i++)
                    {
                        lxTrainSwitchLevers[i].bUnlocked = false;
                    }

                    Vector2 v2Position = new Vector2(129, 0);
                    if (iNextPattern >= 2)
                        v2Position.X = 497;

                    lxTrains.Add(new Train(v2Position, new Vector2(0f, 1f), fSpeed, Train.GraphicType.Engine01));
                    for (int i = 1; i < 5; i++)
                    {
                        lxTrains.Add(new Train(v2Position + new Vector2(0, -20 * i), new Vector2(0f, 1f), fSpeed, Train.GraphicType.Cart01));
                    }

                    iCounter = 0;
                    iState = 2;
                }
            }
        }

        /// <summary>
        /// Asks the boss to produce a package of the given enemy types. A server sends instruction
        /// 2 without the types, and that branch calls this method with an empty array.
        /// </summary>
        public void PreparePackageSpawn(params SoG.EnemyCodex.EnemyTypes[] aenTypes)
        {            
            xBoss.GoPackage(aenTypes);
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(2);
            }
        }

        /// <summary>
        /// Starts the funnel wind-up (animation 2) and stores the row direction on the boss. Update
        /// copies that direction into iBombFallDirection when the row starts 40 frames later. A
        /// server forwards the direction as instruction 3.
        /// </summary>
        public void PrepareBombSpawn(int iDirection)
        {
            xBoss.xFunnel.xRenderComponent.AsAnimated().SwitchAnimation(2);
            xBoss.iBombShootCounter = 0;
            xBoss.iBombShootDirection = iDirection;
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(3, iDirection);
            }
        }

        /// <summary>
        /// Asks the boss to ready a scatter volley of the given size; a server forwards the size as
        /// instruction 4.
        /// </summary>
        public void PrepareScatterBombSpawn(int iNumberOfBombs)
        {
            xBoss.GoScatterBomb(iNumberOfBombs);
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(4, iNumberOfBombs);
            }
        }

        public void SpawnTrain(Vector2 v2Pos, byte byDir, byte byType)
        {

        }

        /// <summary>
        /// Applies one numbered event. Update calls it directly for 0 and 1, and branches 2 to 4
        /// run the matching Prepare method. Only branch 0 checks the network role.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0) // show lever
            {
                // A server forwards every pattern event, including the ones it applies to itself.
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                {
                    SendNetworkInstruction(byInstructionID, afParams[0]);
                }

                // Values below 2 light the left lamp, 2 to 4 the right lamp, and 5 or more
                // neither. Values 5 and 6 are then stored as 1 and 2, which picks the launch side
                // in state 3.
                iNextPattern = (int)afParams[0];
                if (iNextPattern < 2)
                {
                    xLeftLamp.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    xRightLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
                }
                else if (iNextPattern < 5)
                {
                    xLeftLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
                    xRightLamp.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                else
                {
                    xLeftLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
                    xRightLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
                }

                if (iNextPattern >= 5)
                    iNextPattern -= 4;

                // Each pattern drives the switches to a fixed layout. The lower pair is switched
                // directly; switches 0 to 4 change by calling Switch on lever i after reading
                // lxSwitches[i]. Patterns 0 and 1 leave switch 4 as it is.
                if (afParams[0] == 0)
                {
                    if (xLeftSwitch.bSwitchedState) xLeftSwitch.Switch();
                    if (xRightSwitch.bSwitchedState) xRightSwitch.Switch();
                    if (lxSwitches[0].bSwitchedState) lxTrainSwitchLevers[0].Switch();
                    if (!lxSwitches[1].bSwitchedState) lxTrainSwitchLevers[1].Switch();
                    if (lxSwitches[2].bSwitchedState) lxTrainSwitchLevers[2].Switch();
                    if (lxSwitches[3].bSwitchedState) lxTrainSwitchLevers[3].Switch();
                }

                if (afParams[0] == 1)
                {
                    if (!xLeftSwitch.bSwitchedState) xLeftSwitch.Switch();
                    if (xRightSwitch.bSwitchedState) xRightSwitch.Switch();
                    if (!lxSwitches[0].bSwitchedState) lxTrainSwitchLevers[0].Switch();
                    if (lxSwitches[1].bSwitchedState) lxTrainSwitchLevers[1].Switch();
                    if (!lxSwitches[2].bSwitchedState) lxTrainSwitchLevers[2].Switch();
                    if (lxSwitches[3].bSwitchedState) lxTrainSwitchLevers[3].Switch();
                }

                if (afParams[0] == 2)
                {
                    if (!xLeftSwitch.bSwitchedState) xLeftSwitch.Switch();
                    if (!xRightSwitch.bSwitchedState) xRightSwitch.Switch();
                    if (!lxSwitches[0].bSwitchedState) lxTrainSwitchLevers[0].Switch();
                    if (!lxSwitches[1].bSwitchedState) lxTrainSwitchLevers[1].Switch();
                    lxTrainSwitchLevers[2].Switch();
                    if (lxSwitches[3].bSwitchedState) lxTrainSwitchLevers[3].Switch();
                    if (lxSwitches[4].bSwitchedState) lxTrainSwitchLevers[4].Switch();
                }

                if (afParams[0] == 3)
                {
                    if (xLeftSwitch.bSwitchedState) xLeftSwitch.Switch();
                    if (xRightSwitch.bSwitchedState) xRightSwitch.Switch();
                    if (!lxSwitches[0].bSwitchedState) lxTrainSwitchLevers[0].Switch();
                    if (lxSwitches[1].bSwitchedState) lxTrainSwitchLevers[1].Switch();
                    if (lxSwitches[2].bSwitchedState) lxTrainSwitchLevers[2].Switch();
                    if (!lxSwitches[3].bSwitchedState) lxTrainSwitchLevers[3].Switch();
                    if (!lxSwitches[4].bSwitchedState) lxTrainSwitchLevers[4].Switch();
                }

                // Inputs 5 and 6 share one layout; only the launch side differs.
                if (afParams[0] == 5 || afParams[0] == 6)
                {
                    if (xLeftSwitch.bSwitchedState) xLeftSwitch.Switch();
                    if (!xRightSwitch.bSwitchedState) xRightSwitch.Switch();
                    if (lxSwitches[0].bSwitchedState) lxTrainSwitchLevers[0].Switch();
                    if (lxSwitches[1].bSwitchedState) lxTrainSwitchLevers[1].Switch();
                    if (lxSwitches[2].bSwitchedState) lxTrainSwitchLevers[2].Switch();
                    if (!lxSwitches[3].bSwitchedState) lxTrainSwitchLevers[3].Switch();
                    if (!lxSwitches[4].bSwitchedState) lxTrainSwitchLevers[4].Switch();
                }

                // Levers rise only for lever patterns, so state-3 rounds keep them down.
                if (afParams[0] < 5)
                    ShowLevers();
            }
            else if (byInstructionID == 1)
            {
                // Enters phase 11 with its counter at 1, so the lever round starts 59 frames
                // later, at 60.
                iPhase = 11;
                iPhaseCounter = 1;
            }
            else if (byInstructionID == 2)
            {
                PreparePackageSpawn();
            }
            else if (byInstructionID == 3)
            {
                PrepareBombSpawn((int)afParams[0]);
            }
            else if (byInstructionID == 4)
            {
                PrepareScatterBombSpawn((int)afParams[0]);
            }
            else if (byInstructionID == 5)
            {
                // Client entries into states 1 and 3 start iCounter at 3. In state 3 a client
                // therefore launches when iCounter reaches 30, 27 frames after this instruction.
                iState = 1;
                iCounter = 3;
            }
            else if (byInstructionID == 6)
            {
                iState = 3;
                iCounter = 3;
            }
            else if (byInstructionID == 9)
            {
                // Stops the train machine; a server sends this when phase 3's adds are gone.
                iState = 0;
                iCounter = 0;
            }
            else if (byInstructionID == 10)
            {
                // Adds a falling-door effect at (475, 92) with virtual height -16.
                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(475, 92), SoG.SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_BossRoomWindow_FallingDoor,
                    SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = -16;
            }
            else if (byInstructionID == 11)
            {
                ShowLevers();
            }
            else if (byInstructionID == 13)
            {
                Victory();
            }
            else if (byInstructionID == 14)
            {
                // Starts the fade to white that Update plays.
                iBossDefeatState = 1;
            }
            else if (byInstructionID == 15)
            {
                // Moves the boss out to (1000, 1000) and places a static dead sprite at (273,
                // 151): DeadArcade outside the base-level refight zone, Dead inside it. The
                // fade-out then starts from a reset counter.
                xBoss.xOwner.xTransform.v2Pos = new Vector2(1000, 1000);
                if (SoG.CAS.CurrentZone != SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel)
                    SoG.Program.game._LoadObject_LoadArbitraryStatic("Sprites/Monster/Bosses/Enraged Toy Machine/Dead/DeadArcade", new Vector2(273, 151), new Vector2(41, 73), 0f);
                else
                    SoG.Program.game._LoadObject_LoadArbitraryStatic("Sprites/Monster/Bosses/Enraged Toy Machine/Dead/Dead", new Vector2(273, 151), new Vector2(41, 73), 0f);
                iBossDefeatState = 3;
                iBossDefeatCounter = 0;
            }
            else if (byInstructionID == 16)
            {
                // Replaces the two large colliders with two smaller boxes, sets the candy bars to
                // animation 2 and removes the "Event" connect guard that instruction 19 adds.
                SoG.Program.game.xCollisionMaster.UnregisterStaticCollider(colBottomCollider);
                SoG.Program.game.xCollisionMaster.UnregisterStaticCollider(colBossBody);

                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(new SoG.BoxCollider(new Rectangle(235, 102, 58, 60)));
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(new SoG.BoxCollider(new Rectangle(328, 96, 52, 65)));

                for (int i = 0; i < lxCandyBarsBot.Count; i++)
                {
                    lxCandyBarsBot[i].xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
                SoG.Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("Event");

            }
            else if (byInstructionID == 17)
            {
                // Unregisters the overlay, so later alpha changes no longer show.
                xColorOverlayWhite.Unregister();
            }
            else if (byInstructionID == 18)
            {
                // Client side of the hit count; it matches the increment made where instruction 18
                // is sent.
                iTrainHits++;
            }
            else if (byInstructionID == 19)
            {
                // Halts the train machine and adds the "Event" connect guard, which instruction 16
                // removes.
                iState = 0;
                iCounter = 0;
                SoG.Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("Event");
            }
            else if (byInstructionID == 20)
            {
                // Stops the train machine, destroys every train and empties lxTrains, so phase
                // exits that wait for zero trains can go ahead.
                iState = 0;
                foreach (Train xTrain in lxTrains)
                {
                    xTrain.Destroy();
                }
                lxTrains.Clear();
            }
        }
    }
}
