/*
 * Closes a bridge with a laser fence and box colliders, spawns one timed group of enemies, and
 * reopens the bridge once they all fall. OnAdd builds fourteen fence effects in left/right pairs.
 * Instruction 0 creates and registers six colliders and starts both the laser sequence and the
 * spawn timer, which Update then advances. The laser sequence runs on every peer, while spawning
 * and the clear check are skipped on clients. On a clear, Update drops the lasers, stops the idle
 * sound, unregisters the colliders, sends instruction 1 and fires the gate flag. Instructions 3 to
 * 6 drive a gate and an NPC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    public class RightBridgeTempleSpawnBagman : Bagman
    {
        /// <summary>
        /// The six colliders stay null until instruction 0 creates them; UnregisterColliders needs
        /// them to exist.
        /// </summary>
        private Collider colLeftA;
        private Collider colLeftB;
        private Collider colLeftC;
        private Collider colRightA;
        private Collider colRightB;
        private Collider colRightC;
        /// <summary>
        /// True from instruction 0 until the trap is cleared; the clear check runs only while it is
        /// true, so the teardown happens once per trap.
        /// </summary>
        private bool bInTrap = false;

        /// <summary>
        /// 1 while bars are being lit; instruction 0 sets it, and it drops to 0 once every pair is
        /// lit.
        /// </summary>
        public int iLaserState = 0;
        /// <summary>
        /// Starts at -15 so that the appear sound plays 15 ticks before the first pair lights.
        /// </summary>
        private int iLaserCounter = -15;

        private int iSpawnState = 0;
        private int iSpawnCounter = 0;

        private List<Enemy> lxSpawnedEnemies = new List<Enemy>();

        /// <summary>
        /// Null until every bar is lit; kept so that both teardown paths can stop the looping idle
        /// sound.
        /// </summary>
        private SoundSystem.CueWrapper xLaserIdleCue;

        /// <summary>
        /// Instruction 3 allows this to be null, but instructions 5 and 6 expect it to be set.
        /// </summary>
        public Gate xDNAGate;

        /// <summary>
        /// Fence parts in the order OnAdd adds them; the laser sequence lights them two at a time
        /// by index.
        /// </summary>
        private List<SortedAnimated> lxLaserFence = new List<SortedAnimated>();

        public RightBridgeTempleSpawnBagman()
        {
        }


        public override void Update()
        {
            if (iLaserState == 1)
            {
                if (iLaserCounter == -15)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("FlyingFortress_LaserBarsAppear");
                }

                if (iLaserCounter >= 0 && iLaserCounter % 5 == 0)
                {
                    // A new pair lights every 5 ticks from 0: tick 0 lights bars 0 and 1, and tick
                    // 30 lights bars 12 and 13. At tick 35 the index is 14, 15 is not below 14, so
                    // the sequence ends and the idle loop starts.
                    int iBarIndex = (iLaserCounter / 5) * 2;

                    if (iBarIndex + 1 < lxLaserFence.Count)
                    {
                        (lxLaserFence[iBarIndex].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (lxLaserFence[iBarIndex + 1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        iLaserState = 0;

                        xLaserIdleCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("FlyingFortress_LaserBarsIdle");
                    }
                }

                iLaserCounter++;
            }

            // Clients stop here; the laser sequence above still runs on them.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }


            if (iSpawnState == 1)
            {
                // At tick 0 the effect shows for one BrawlerBot, with a second when the difficulty
                // modifier is above 1; the enemies follow at tick 40.
                if (iSpawnCounter == 0)
                {
                    AddSpawnEffect(new Vector2(428f, 384f));

                    if (Program.game._Enemy_GetDifficultyModifier() > 1)
                    {
                        AddSpawnEffect(new Vector2(440f, 400f));
                    }
                }
                if (iSpawnCounter == 40)
                {
                    Enemy xEnemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BrawlerBot, new Vector2(428f, 384f), 1, 0f);
                    lxSpawnedEnemies.Add(xEnemy);

                    if (Program.game._Enemy_GetDifficultyModifier() > 1)
                    {
                        xEnemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BrawlerBot, new Vector2(440f, 400f), 1, 0f);
                        lxSpawnedEnemies.Add(xEnemy);
                    }
                }


                // At tick 60 effects show for a BrawlerBot and a Guardian, with a third Guardian
                // for more than two players; the enemies follow at tick 100.
                if (iSpawnCounter == 60)
                {
                    AddSpawnEffect(new Vector2(465f, 406f));
                    AddSpawnEffect(new Vector2(465f, 364f));

                    if (Program.game.dixPlayers.Count > 2)
                    {
                        AddSpawnEffect(new Vector2(470f, 400f));
                    }
                }
                if (iSpawnCounter == 100)
                {
                    Enemy xEnemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BrawlerBot, new Vector2(465f, 406f), 1, 0f);
                    lxSpawnedEnemies.Add(xEnemy);

                    xEnemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Guardian, new Vector2(465f, 364f), 1, 0f);
                    lxSpawnedEnemies.Add(xEnemy);

                    if (Program.game.dixPlayers.Count > 2)
                    {
                        xEnemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Guardian, new Vector2(470f, 400f), 1, 0f);
                        lxSpawnedEnemies.Add(xEnemy);
                    }

                    // Ending the timer here lets the clear check below run in this same Update,
                    // where the enemies just added hold it open.
                    iSpawnState = 0;
                }

                iSpawnCounter++;
            }


            if (iSpawnState != 0 || !bInTrap)
            {
                return;
            }
            else if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }


            // Every listed enemy must be marked for destruction; one that is still alive ends this
            // tick's check.
            for (int i = 0; i < lxSpawnedEnemies.Count; i++)
            {
                if (!lxSpawnedEnemies[i].bToBeDestroyed)
                {
                    //One not quite dead enemy and we're done
                    return;
                }
            }


            //Remove the lasers
            for (int i = 0; i < lxLaserFence.Count; i++)
            {
                (lxLaserFence[i].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
            }
            // With bInTrap false, the early return above triggers from now on, so this teardown
            // runs once.
            bInTrap = false;

            if (xLaserIdleCue != null)
            {
                xLaserIdleCue.Stop();
            }

            UnregisterColliders();

            // Instruction 1 repeats the laser, collider and sound teardown where it is received,
            // without firing the flag.
            SendNetworkInstruction(1);

            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.RightChamberIslandGateClosed, 1);
        }


        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                //Close the bridge
                bInTrap = true;


                //Left
                colLeftA = new BoxCollider(new Rectangle(250, 369, 17, 66), MathHelper.ToRadians(-30));
                // Angles are given in degrees and converted to radians; each side gets three
                // rotated boxes, registered as static colliders below.
                colLeftB = new BoxCollider(new Rectangle(253, 299, 17, 66), MathHelper.ToRadians(40));
                colLeftC = new BoxCollider(new Rectangle(236, 352, 13, 28), MathHelper.ToRadians(0));

                //Right
                colRightA = new BoxCollider(new Rectangle(547, 358, 13, 32), MathHelper.ToRadians(0));
                colRightB = new BoxCollider(new Rectangle(530, 319, 15, 53), MathHelper.ToRadians(-40));
                colRightC = new BoxCollider(new Rectangle(530, 381, 15, 63), MathHelper.ToRadians(31));

                
                

                // The laser sequence and the spawn timer start on the same tick.
                iLaserState = 1;

                iSpawnState = 1;


                Program.game.xCollisionMaster.RegisterStaticCollider(colLeftA);
                Program.game.xCollisionMaster.RegisterStaticCollider(colLeftB);
                Program.game.xCollisionMaster.RegisterStaticCollider(colLeftC);
                Program.game.xCollisionMaster.RegisterStaticCollider(colRightA);
                Program.game.xCollisionMaster.RegisterStaticCollider(colRightB);
                Program.game.xCollisionMaster.RegisterStaticCollider(colRightC);
            }
            else if (byInstructionID == 1)
            {
                //Remove the lasers
                for (int i = 0; i < lxLaserFence.Count; i++)
                {
                    (lxLaserFence[i].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                }
                // Mirrors the teardown in Update, except for the flag event.
                UnregisterColliders();
                bInTrap = false;

                if (xLaserIdleCue != null)
                {
                    xLaserIdleCue.Stop();
                }
            }
            else if (byInstructionID == 2)
            {
                // Expects at least two floats, x then y, as AddSpawnEffect sends them.
                Vector2 v2EffectPos = new Vector2(afParams[0], afParams[1]);
                AddSpawnEffect(v2EffectPos);
            }
            else if(byInstructionID == 3)
            {
                // Animation 1 is switched only if the gate has been assigned.
                if (xDNAGate != null)
                {
                    xDNAGate.xRenderComponent.SwitchAnimation(1);
                }
            }
            else if(byInstructionID == 4)
            {
                // Expects the named NPC to exist. afParams[0] of 0 picks animation 200 and 1 picks
                // 201; any other value changes nothing.
                NPC xNPC = ((Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Tannie]) as NPC);

                //Cache the timer since the renderer hasn't had an update yet
                float tempT = xNPC.xRenderComponent.fPassedTicks;

                if (afParams[0] == 0)
                {
                    //Walk up
                    xNPC.xRenderComponent.SwitchAnimation(200);
                    // The tick count read before the switch is written back, then Update runs at
                    // once so the new walk animation starts from that count this frame.
                    xNPC.xRenderComponent.fPassedTicks = tempT;
                    xNPC.xRenderComponent.Update();
                }
                else if (afParams[0] == 1)
                {
                    //Walk back
                    xNPC.xRenderComponent.SwitchAnimation(201);
                    xNPC.xRenderComponent.fPassedTicks = tempT;
                    xNPC.xRenderComponent.Update();
                }
            }
            else if(byInstructionID == 5)
            {
                // The gate changes only from animation 0, so a gate that is already animating is
                // left alone; instruction 5 picks animation 10 and instruction 6 picks animation
                // 2.
                if (xDNAGate.xRenderComponent.iActiveAnimation == 0)
                {
                    xDNAGate.xRenderComponent.SwitchAnimation(10);
                }
            }
            else if(byInstructionID == 6)
            {
                if (xDNAGate.xRenderComponent.iActiveAnimation == 0)
                {
                    xDNAGate.xRenderComponent.SwitchAnimation(2);
                }
            }
        }


        private void AddSpawnEffect(Vector2 v2EffectPos)
        {
            // Shows the teleport effect locally. The server also forwards the position as
            // instruction 2, whose handler calls this again; a peer that is not the server does
            // not forward it again.
            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos,
                    SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(2, new float[] { v2EffectPos.X, v2EffectPos.Y });
            }
        }


        /// <summary>
        /// Both teardown paths call this, and it expects the colliders that instruction 0 created.
        /// </summary>
        public void UnregisterColliders()
        {
            Program.game.xCollisionMaster.UnregisterCollider(colLeftA);
            Program.game.xCollisionMaster.UnregisterCollider(colLeftB);
            Program.game.xCollisionMaster.UnregisterCollider(colLeftC);
            Program.game.xCollisionMaster.UnregisterCollider(colRightA);
            Program.game.xCollisionMaster.UnregisterCollider(colRightB);
            Program.game.xCollisionMaster.UnregisterCollider(colRightC);
        }


        public override void OnAdd()
        {
            // Each pair is added left then right, so every step of the laser sequence lights one
            // bar on each side.
            AddFencePart(new Vector2(271f, 325f));
            AddFencePart(new Vector2(529f, 422f));

            AddFencePart(new Vector2(258f, 335f));
            AddFencePart(new Vector2(541f, 409f));

            AddFencePart(new Vector2(249f, 349f));
            AddFencePart(new Vector2(549f, 394f));

            AddFencePart(new Vector2(243f, 366f));
            AddFencePart(new Vector2(554f, 375f));

            AddFencePart(new Vector2(248f, 385f));
            AddFencePart(new Vector2(548f, 357f));

            AddFencePart(new Vector2(256f, 400f));
            AddFencePart(new Vector2(539f, 344f));

            AddFencePart(new Vector2(268f, 413f));
            AddFencePart(new Vector2(526f, 334f));
        }


        public void AddFencePart(Vector2 v2Pos)
        {
            // Each part is kept in lxLaserFence for the laser sequence and teardown, and is also
            // added to the effect master.
            SortedAnimated xFence = new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_LaserFenceGreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
            lxLaserFence.Add(xFence);
            Program.game._EffectMaster_AddEffect(xFence);

        }
    }
}
