/*
 * Runs the second stage of the mimic boss as a per-frame state machine on its owning Enemy.
 * OnUpdate drives the current Action each frame, and OnAnimationCallback reacts to numbered
 * animation events to launch and land jumps, eat coins and choose the next move. A golden shower
 * plans a path of coin positions, spews coins onto it with a seeded Random, and the boss then
 * jumps along the path eating them; each coin type can trigger shockwaves, fire, bombs or a time
 * slow. The non-client side makes the decisions, reserves entity ID blocks and sends seeds and
 * positions, so clients running InstructionsFromServer and the catch-up in OnClientUpdate spawn
 * matching entities. Below 30% HP it hops toward a fixed point for a final shower and a closing
 * bomb spew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using SoG;

namespace Behaviours
{
        /// <summary>
        /// One instance is bound to one Enemy through xOwner. Most timing reads the shared
        /// iCounter, which OnUpdate advances once per frame while bActive is set and which actions
        /// usually reset to 0 when they begin.
        /// </summary>
        public class MimicStageB_AI : EnemyBehaviour
        {
            /// <summary>
            /// SendAction writes these values as an int and the receiving side casts them back in
            /// OnAdvancedNetworkMessage, so adding or reordering members changes what is sent and
            /// read.
            /// </summary>
            public enum Action
            {
                Chillin,
                Walkin,
                NormalAttack,
                TakingDamage,
                CoinTrailEatJump,
                JumpStart,
                JumpInAir,
                GoldenShowerStart,
                GoldenShowerSpew,
                GoldenShowerEnd,
                GoingForFinale_GoldenShower,
                GoingForFinale_UltimateBombSpew,
                Sleeping,
                WakeUp
            }

            /// <summary>
            /// Frame counter for the current action. OnCreation starts it at 200, and while
            /// sSubAction is "Wait" OnUpdate returns early for as long as it is negative.
            /// </summary>
            public int iCounter;
            /// <summary>
            /// Set once by Kill. After that OnUpdate still advances iCounter but skips all action
            /// logic, and further Kill calls return at once.
            /// </summary>
            bool bGonnaDie;
            int iCurrentSpeed;
            /// <summary>
            /// Chosen action that the switch in OnUpdate runs each frame and several animation
            /// callbacks test before they decide what to do next.
            /// </summary>
            public Action enCurrentAction;

            /// <summary>
            /// Jump shadow drawn on the shadow layer. It stays invisible until animation event 3
            /// with sub-value 1 or event 9 raises its alpha.
            /// </summary>
            public StaticRenderComponent xShadow;


            /// <summary>
            /// Coin taken off the front of lxCoinTrail by JumpForNextCoin. Its type decides the
            /// landing effect in event 0, it is destroyed in event 2, and
            /// GetAttachedRendercomponents reports it while it is still alive.
            /// </summary>
            _EnemySpells_MimicCoin xGonnaEat;

            /// <summary>
            /// Looping spew sound started by animation event 8. It is paused and resumed around
            /// stasis and stopped once the spew ends.
            /// </summary>
            public SoundSystem.CueWrapper cueSpewLoop;

            /// <summary>
            /// Number of jump-at-player sequences left before the next golden shower.
            /// ResetGoldenShower sets it to 1, so one sequence separates showers unless a failed
            /// plan lowers it further.
            /// </summary>
            public int iJumpChainsBeforeCoinSpew;
            ushort iMiniCoinSpewItemStartID; //When doing that GoingForFinale shower this needs to be filled with network information...
            /// <summary>
            /// Damaging hitbox made on each landing. OnUpdate unregisters it after
            /// iUnregisterJumpAttackIn frames.
            /// </summary>
            public AttackPhase xJumpAttackPhase;

            /// <summary>
            /// Extra hops left in the current jump chain. Event 6 lowers it each landing and the
            /// chain ends when it reaches 0.
            /// </summary>
            public int iJumpChainsLeft;
            public int iUnregisterJumpAttackIn;
            public Vector2 v2JumpOrigin;
            public Vector2 v2JumpTarget;
            /// <summary>
            /// Target the client guesses locally before the server sends the real one. OnUpdate
            /// blends between the two paths while the boss is in the air.
            /// </summary>
            public Vector2 v2JumpTarget_ClientPrediction;

            /// <summary>
            /// Next IDs for spawned spells and dynamic objects. Both are taken from blocks reserved
            /// in PrepareGoldenShower or event 6 and are sent to clients, so the two sides number
            /// the same entities the same way.
            /// </summary>
            public ushort iSpawnedSpellIDStart;
            public ushort iSpawnedDynamicIDStart;

            /// <summary>
            /// Landings left that still leave fire. Eating an OLD_Shitfire coin sets it to 3, and
            /// event 0 checks and lowers it on each landing.
            /// </summary>
            public int iSpawnFireTheNextXJumps;
            /// <summary>
            /// Effect held over until the next take-off (event 3, sub-value 3). Regular is used as
            /// the "nothing pending" value.
            /// </summary>
            public _EnemySpells_MimicCoin.CoinType enDelayedCoinAction;

            /// <summary>
            /// Set once HP falls below 30%. It makes PickJumpTarget hop toward a fixed end point
            /// instead of toward a player.
            /// </summary>
            public bool bGoingForFinale;
            /// <summary>
            /// Set when the end point is within one hop. The next landing (event 6) then builds the
            /// final shower.
            /// </summary>
            public bool bGoingForFinale_LastJump;
            /// <summary>
            /// Set once the final shower's eating has begun. It turns the next spew into the
            /// ultimate bomb spew and makes event 7 end the fight.
            /// </summary>
            public bool bGoingForFinale_AfterCoinSpew;
            /// <summary>
            /// Number of times DetermineCoinSpawnPositions has replanned for the current shower.
            /// Replanning stops at 10.
            /// </summary>
            public int iGoldenShowerPlanRetries;
            /// <summary>
            /// Number of showers started. Event 7 uses it to shorten the pause between jump chains
            /// as the fight goes on.
            /// </summary>
            public int iAmountOfShowers;

            /// <summary>
            /// Bombs per bomb-coin spit. The same value sizes the dynamic ID block reserved for a
            /// shower.
            /// </summary>
            public int BombsPerSpit
            {
                get { return 8; }
            }

            public int FireballsPerSpit
            {
                get { return 3; }
            }

            /// <summary>
            /// Starts at 200 and is 1000 in RogueLike mode. Being hit raises it to at least 500.
            /// </summary>
            public float fAggroDistance = 200;
            /// <summary>
            /// Per-frame drift applied during frames 1 to 5 of a coin-eating jump. JumpForNextCoin
            /// computes it.
            /// </summary>
            Vector2 v2RandMoveDir = Vector2.Zero;
            /// <summary>
            /// Optional sub-state that is sent over the network along with the action. ChangeAction
            /// clears it.
            /// </summary>
            public string sSubAction = "";
            /// <summary>
            /// Spewed coins that are still waiting to be eaten. After SortSpawnedCoins they are in
            /// path order, and index 0 is always the next coin to eat.
            /// </summary>
            public List<_EnemySpells_MimicCoin> lxCoinTrail = new List<_EnemySpells_MimicCoin>();
            /// <summary>
            /// Path indexes that received a shockwave coin in the current shower.
            /// </summary>
            public List<int> liShockwaveIndexes = new List<int>();
            /// <summary>
            /// Path indexes that received a time slow coin. They keep later time slow coins at
            /// least 4 positions away.
            /// </summary>
            public List<int> liTimeSlowIndexes = new List<int>();

            /// <summary>
            /// How many coins of each type are still to be spewed in this shower. The spew picks
            /// types in proportion to these counts.
            /// </summary>
            public Dictionary<_EnemySpells_MimicCoin.CoinType, int> deniCoinsOfTypeLeft = new Dictionary<_EnemySpells_MimicCoin.CoinType, int>();
            /// <summary>
            /// Planned main-coin positions along the path, in path order. liIndexesLeft holds the
            /// indexes not yet spewed.
            /// </summary>
            public List<Vector2> lv2CoinPositionsLeftToSpawn = new List<Vector2>();
            public List<int> liIndexesLeft = new List<int>();

            /// <summary>
            /// Small coin positions, two for each step between main coins. liMiniCoinIndexesLeft
            /// holds the ones not yet spewed.
            /// </summary>
            public List<Vector2> lv2MiniCoinPositionesLeftToSpawn = new List<Vector2>();
            public List<int> liMiniCoinIndexesLeft = new List<int>();

            /// <summary>
            /// Direction 0 to 3 that gave a short path on the previous plan. The value 4 matches no
            /// direction, so nothing is skipped.
            /// </summary>
            public byte byTriedButFailedShowerDirection = 4;

            /// <summary>
            /// Shower level 1 to 3. Level 2 allows FireV2 coins, level 3 allows Bombs coins and
            /// forces a bomb coin onto the second-to-last position.
            /// </summary>
            public int iGoldenShowerLevel = 1;
            /// <summary>
            /// Seeded generator for shower choices. Server and clients build it from the same seed,
            /// so the same draws give the same picks on both sides.
            /// </summary>
            public System.Random randGoldenShower;

            /// <summary>
            /// Only binds the owner and sets the aggro range. Rendering setup waits for OnCreation.
            /// </summary>
            public MimicStageB_AI(SoG.Enemy xEnemy)
            {
                this.xOwner = xEnemy;

                if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                {
                    this.fAggroDistance = 1000;
                }
            }

            public override void OnCreation()
            {
                this.xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Ancient Mimic/Stage 2/Jump/Shadow"), xOwner.xTransform);
                // The shadow is registered with the render master at layer 60, which draws it
                // under the body.
                Program.game.xRenderMaster.RegisterShadowLayer(xShadow, 60);
                xShadow.v2Offset = new Vector2(38, 77);
                // Hidden at creation and shown later by animation events while the boss is
                // airborne.
                xShadow.fAlpha = 0;
                
                iCounter = 200;
            }

            /// <summary>
            /// Runs only on the non-client side: it kills the boss locally and sends instruction 0,
            /// so clients run the same Kill through InstructionsFromServer.
            /// </summary>
            public override void OnDeathOverride(AttackPhase xKillingAP)
            {
                if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Vector2 v2Force = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                    float fKBMod = xKillingAP.xStats.fDamageModifier;

                    if (fKBMod > 1.5f)
                    {
                        fKBMod = 1.5f;
                    }

                    v2Force = v2Force * fKBMod;

                    // Kill must run before the instruction is sent.
                    Kill();
                    SendClientInstruction(0);
                }
            }

            /// <summary>
            /// Puts the boss into its dying state. It turns off combat colliders, makes movement
            /// collision ghost, cancels any attack and stops server sync of animation and position.
            /// The bGonnaDie guard makes repeated calls do nothing.
            /// </summary>
            public void Kill()
            {
                if (bGonnaDie)
                {
                    return;
                }

                this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                this.xOwner.xAttackPhase.CancelPhase();
                // Syncing stops so that later server updates do not move or re-animate the dying
                // body.
                this.xOwner.bSyncAnimationWithServer = false;
                this.xOwner.bSyncNetworkPosition = false;

                this.bGonnaDie = true;
            }

            /// <summary>
            /// Sets the action and clears sSubAction, so no sub-state carries over from the
            /// previous action.
            /// </summary>
            private void ChangeAction(Action enChangeTo)
            {
                this.enCurrentAction = enChangeTo;
                this.sSubAction = "";
            }

            /// <summary>
            /// Sends only from a server. The layout is byte 1, action as int, sub-action string,
            /// then the reset flag, which is the order OnAdvancedNetworkMessage reads them in.
            /// </summary>
            private void SendAction(bool bResetCounter)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage msg = CreateMessage(false);
                    msg.Write((byte)1);
                    msg.Write((int)this.enCurrentAction);
                    msg.Write(this.sSubAction);
                    msg.Write(bResetCounter);
                    SendMessage(msg);
                }
            }

            /// <summary>
            /// Plans a winding path of up to iNumberOfCoins positions from the boss, adding two
            /// small-coin positions per step. It first finds a direction with room for three coins
            /// in a row, then walks step by step, turning when blocked or after long straight runs.
            /// If fewer than 10 positions result, it replans with another first direction, at most
            /// 10 times. If no direction fits at all, the position list stays empty.
            /// </summary>
            public void DetermineCoinSpawnPositions(int iNumberOfCoins)
            {
                // Both lists are cleared first so a replan starts from scratch. This matters
                // because CoinCanLandHere checks spacing against lv2CoinPositionsLeftToSpawn.
                lv2CoinPositionsLeftToSpawn.Clear();
                lv2MiniCoinPositionesLeftToSpawn.Clear();
                List<byte> liValidDirections = new List<byte>() { 0, 1, 2, 3 };
                Vector2 v2FirstSpawnLocation = Vector2.Zero;


                // Grid step. A horizontal step moves 45 units and a vertical step 37 units,
                // assuming the direction vectors are unit axes.
                Vector2 v2OffsetDistance = new Vector2(45, 37);

                byte byDirection = 4;
                
                // Try the four directions in random order until one has room for three coins in a
                // row. byTriedButFailedShowerDirection is 4 on the first plan, which is never
                // picked, so nothing is skipped; a direction that fails is taken out of the list.
                while (v2FirstSpawnLocation == Vector2.Zero)
                {
                    byte byPicked = liValidDirections[CAS.RandomInLogic.Next(liValidDirections.Count)];

                    // On a retry, the direction that failed on the previous plan is skipped.
                    if (byPicked == byTriedButFailedShowerDirection) //This direction is failed, dont try it 
                    {
                        liValidDirections.Remove(byPicked);

                        if (liValidDirections.Count == 0)
                        {
                            return;
                        }

                        continue;
                    }

                    liValidDirections.Remove(byPicked);
                    byDirection = byPicked;

                    // The first coin sits one step away. The second and third steps must also be
                    // free, so a direction needs at least three clear cells in a row.
                    Vector2 v2Try = xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(byDirection) * v2OffsetDistance;
                    if (CoinCanLandHere(v2Try) && CoinCanLandHere(xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(byDirection) * v2OffsetDistance * 2) && CoinCanLandHere(xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(byDirection) * v2OffsetDistance * 3))
                    {
                        v2FirstSpawnLocation = v2Try;
                    }
                    else if(liValidDirections.Count == 0)
                    {
                        return; //All failed
                    }
                }

                // The first coin is already placed, so the loop only adds the rest. The reduced
                // count is also what a replan passes on, so each replan asks for one coin fewer
                // than the plan before it (20, then 19).
                --iNumberOfCoins;

                lv2CoinPositionsLeftToSpawn.Add(v2FirstSpawnLocation);
                Vector2 v2Cur = v2FirstSpawnLocation;

                // The walking direction starts as the unit vector from the boss toward the first
                // coin.
                Vector2 v2CurVx = Utility.Normalize(v2FirstSpawnLocation - xOwner.xTransform.v2Pos);
                // Counts straight steps taken in a row. It starts at 1 because the first coin
                // already counts as one step.
                int iLockedForwards = 1;
                

                for (int i = 0; i < iNumberOfCoins; ++i)
                {
                    Vector2 v2Forward = v2Cur + v2CurVx * v2OffsetDistance;
                    // After more than 4 straight steps the trail may be forced to turn. Each
                    // further step makes keeping on straight less likely: at 5 straight steps,
                    // Next(5) < 1 forces a turn 1 time in 5; at 9 it always turns.
                    bool bLockInForwards = iLockedForwards > 4 && CAS.RandomInLogic.Next(5) < iLockedForwards - 4;

                    if (!bLockInForwards && CoinCanLandHere(v2Forward))
                    {
                        v2Cur = v2Forward;
                    }
                    else
                    {
                        // The straight run is broken. The counter becomes 1 again after this
                        // step's increment at the end of the loop body.
                        iLockedForwards = 0;
                        byte byCurDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2CurVx);

                        // The two directions next to the current one in the 0 to 3 numbering. For
                        // example, current 0 gives 1 and 3.
                        byte byRight = (byte)((byCurDir + 1) % 4);
                        byte byLeft = (byte)((byCurDir + 3) % 4);

                        // A coin flip decides which of the two turn directions is tried first. The
                        // loop tries the other one when k is 1.
                        bool bFirstLeft = CAS.RandomInLogic.Next(2) == 0;
                        byte byFirst = bFirstLeft ? byRight : byLeft;
                        bool bOutOfRoom = false;

                        for (int k = 0; k < 2; ++k)
                        {
                            if (k == 1)
                            {
                                byFirst = bFirstLeft ? byLeft : byRight;
                            }

                            bool bFail = false;
                            Vector2 v2Dir = Utility.AnimationDirectionToVector2(byFirst);

                            // Once 10 or more coins are placed, a turn needs two free cells ahead,
                            // not one, so the path is less likely to end in a corner.
                            int iLookForwards = 2;
                            if (lv2CoinPositionsLeftToSpawn.Count < 10)
                            {
                                iLookForwards = 1;
                            }

                            for (int j = 1; j <= iLookForwards; ++j) //Look towards
                            {
                                if (!CoinCanLandHere(v2Cur + v2Dir * j * v2OffsetDistance))
                                {
                                    bFail = true;
                                    break;
                                }
                            }

                            // A turn is taken one step at a time, and the new direction becomes
                            // the walking direction for later steps.
                            if (!bFail)
                            {
                                v2Cur += v2Dir * v2OffsetDistance;
                                v2CurVx = v2Dir;
                                break;
                            }
                            else if(k == 1)
                            {
                                bOutOfRoom = true;
                                break;
                            }
                        }

                        // If both turns are blocked, the path ends early with fewer coins than
                        // requested.
                        if (bOutOfRoom)
                        {
                            break;
                        }
                    }

                    // Two small coins go at one third and two thirds of the way from the last main
                    // coin to the new one, each with a random offset. N main coins therefore give
                    // 2·(N−1) small coins.
                    lv2MiniCoinPositionesLeftToSpawn.Add(Vector2.Lerp(lv2CoinPositionsLeftToSpawn[lv2CoinPositionsLeftToSpawn.Count - 1], v2Cur, 0.33333f) + Utility.RandomizeVector2Direction(CAS.RandomInLogic));
                    lv2MiniCoinPositionesLeftToSpawn.Add(Vector2.Lerp(lv2CoinPositionsLeftToSpawn[lv2CoinPositionsLeftToSpawn.Count - 1], v2Cur, 0.66666f) + Utility.RandomizeVector2Direction(CAS.RandomInLogic));

                    lv2CoinPositionsLeftToSpawn.Add(v2Cur);
                    iLockedForwards++;
                }

                // A path shorter than 10 coins is planned again, while fewer than 10 replans have
                // been used.
                if (lv2CoinPositionsLeftToSpawn.Count < 10 && iGoldenShowerPlanRetries < 10) //Retry Orientation if we cutted the coins short
                {
                    iGoldenShowerPlanRetries++;
                    byTriedButFailedShowerDirection = byDirection;
                    // The recursive call clears both lists and skips only the direction that just
                    // failed, since only the most recent failure is remembered.
                    DetermineCoinSpawnPositions(iNumberOfCoins);
                }
            }

            /// <summary>
            /// Builds the fixed final-shower path in a set area of the map. It moves the boss into
            /// GoingForFinale_GoldenShower at level 3, destroys any coins left over, and resets
            /// counts to double the normal amounts for every type except Regular. Both the server
            /// (event 6) and clients (instruction 6) call it, so the main positions match on both
            /// sides.
            /// </summary>
            public void SetCoinPositionsForFinalShower()
            {
                // The field is set directly, not through ChangeAction, so sSubAction is left
                // unchanged.
                this.enCurrentAction = Action.GoingForFinale_GoldenShower;
                this.iGoldenShowerLevel = 3;

                // Coins left from the previous trail are marked for destruction. They are not
                // removed from lxCoinTrail here.
                for (int i = 0; i < lxCoinTrail.Count; ++i)
                {
                    this.lxCoinTrail[i].bToBeDestroyed = true;
                }

                this.xOwner.xRenderComponent.SwitchAnimation(30);
                this.iCounter = 0;

                Vector2 v2MoveNormal = new Vector2(45, 37);
                Vector2 v2CurPos = new Vector2(130, 5165);

                int seed = 1337;

                // A fixed seed gives both sides the same randGoldenShower sequence for the final
                // shower without sending it.
                randGoldenShower = new Random(seed);

                lv2CoinPositionsLeftToSpawn.Clear();
                lv2MiniCoinPositionesLeftToSpawn.Clear();
                lv2CoinPositionsLeftToSpawn.Add(v2CurPos); //Add first
                bool bBreak = false;


                int iMove = 0;
                // Steps through nine legs in a fixed serpentine order. Each leg moves one grid
                // step per loop pass until its coordinate limit is crossed. For example, the first
                // leg goes down from Y 5165 through 5202 and 5239 to 5276, which reaches 5275 and
                // switches to moving right.
                while (!bBreak)
                {
                    if (iMove == 0)
                    {
                        v2CurPos += new Vector2(0, v2MoveNormal.Y);

                        if (v2CurPos.Y >= 5275)
                        {
                            iMove = 1;
                        }
                    }
                    else if (iMove == 1)
                    {
                        v2CurPos += new Vector2(v2MoveNormal.X, 0);

                        if (v2CurPos.X >= 500)
                        {
                            iMove = 2;
                        }
                    }
                    else if (iMove == 2)
                    {
                        v2CurPos -= new Vector2(0, v2MoveNormal.Y);

                        if (v2CurPos.Y < 5170)
                        {
                            iMove = 3;
                        }
                    }
                    else if (iMove == 3)
                    {
                        v2CurPos -= new Vector2(v2MoveNormal.X, 0);


                        if (v2CurPos.X <= 450)
                        {
                            iMove = 4;
                        }
                    }
                    else if (iMove == 4)
                    {
                        v2CurPos += new Vector2(0, v2MoveNormal.Y);

                        if (v2CurPos.Y >= 5205)
                        {
                            iMove = 5;
                        }
                    }
                    else if (iMove == 5)
                    {
                        v2CurPos -= new Vector2(v2MoveNormal.X, 0);

                        if (v2CurPos.X <= 197)
                        {
                            iMove = 6;
                        }
                    }
                    else if (iMove == 6)
                    {
                        v2CurPos -= new Vector2(0, v2MoveNormal.Y);

                        if (v2CurPos.Y < 5210)
                        {
                            iMove = 7;
                        }
                    }
                    else if (iMove == 7)
                    {
                        v2CurPos += new Vector2(v2MoveNormal.X, 0);

                        if (v2CurPos.X >= 306)
                        {
                            iMove = 8;
                        }
                    }
                    else if (iMove == 8)
                    {
                        v2CurPos -= new Vector2(0, v2MoveNormal.Y);

                        if (v2CurPos.Y < 5190)
                        {
                            iMove = 9;
                        }
                    }

                    // Small coins are placed between consecutive main coins exactly as in
                    // DetermineCoinSpawnPositions.
                    lv2MiniCoinPositionesLeftToSpawn.Add(Vector2.Lerp(lv2CoinPositionsLeftToSpawn[lv2CoinPositionsLeftToSpawn.Count - 1], v2CurPos, 0.33333f) + Utility.RandomizeVector2Direction(CAS.RandomInLogic));
                    lv2MiniCoinPositionesLeftToSpawn.Add(Vector2.Lerp(lv2CoinPositionsLeftToSpawn[lv2CoinPositionsLeftToSpawn.Count - 1], v2CurPos, 0.66666f) + Utility.RandomizeVector2Direction(CAS.RandomInLogic));

                    lv2CoinPositionsLeftToSpawn.Add(v2CurPos);

                    // The loop ends only after the position that ended leg 8 has been added.
                    if (iMove == 9)
                    {
                        break;
                    }
                }

                // Every index starts out as available to spew.
                liIndexesLeft.Clear();
                for (int i = 0; i < lv2CoinPositionsLeftToSpawn.Count; ++i)
                {
                    liIndexesLeft.Add(i);
                }

                liMiniCoinIndexesLeft.Clear();
                for (int i = 0; i < lv2MiniCoinPositionesLeftToSpawn.Count; ++i)
                {
                    liMiniCoinIndexesLeft.Add(i);
                }

                // Leaves one jump-at-player sequence before a later shower, as ResetGoldenShower
                // does.
                this.iJumpChainsBeforeCoinSpew = 1;

                int iAmountOfShockwaves = SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_SHOCKWAVE);
                int iAmountOfRegular = SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_REGULAR);
                int iAmountOfFire = SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_FIRE);
                int iAmountOfTimeSlows = SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_SLOW);
                int iAmountOfBombs = SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_BOMBS);
                int iAmountOfFires2 = SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_FIREv2);

                deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Regular] = iAmountOfRegular;
                // For the final shower every special type count is doubled, while Regular keeps
                // its configured amount.
                deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Shockwave] = iAmountOfShockwaves * 2;
                deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.OLD_Shitfire] = iAmountOfFire * 2;
                deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.TimeSlow] = iAmountOfTimeSlows * 2;
                deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Bombs] = iAmountOfBombs * 2;
                deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.FireV2] = iAmountOfFires2 * 2;
               

                liTimeSlowIndexes.Clear();
                liShockwaveIndexes.Clear();
            }

            /// <summary>
            /// Makes the current plan ready to spew. It refills the index lists from the position
            /// lists, resets the coin-type counts to their configured amounts and clears the
            /// type-tracking lists. Call it after the positions are set: PrepareGoldenShower does
            /// so on the server and instruction 3 on clients.
            /// </summary>
            public void ResetGoldenShower()
            {
                liIndexesLeft.Clear();
                for (int i = 0; i < lv2CoinPositionsLeftToSpawn.Count; ++i)
                {
                    liIndexesLeft.Add(i);
                }

                liMiniCoinIndexesLeft.Clear();
                for (int i = 0; i < lv2MiniCoinPositionesLeftToSpawn.Count; ++i)
                {
                    liMiniCoinIndexesLeft.Add(i);
                }

                this.iJumpChainsBeforeCoinSpew = 1;

                int iAmountOfShockwaves = SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_SHOCKWAVE);
                int iAmountOfRegular = SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_REGULAR);
                int iAmountOfFire = SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_FIRE);
                int iAmountOfTimeSlows = SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_SLOW);
                int iAmountOfBombs = SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_BOMBS);
                int iAmountOfFires2 = SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_FIREv2);

                // These are the normal amounts, compared with the doubled amounts used by
                // SetCoinPositionsForFinalShower.
                deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Regular] = iAmountOfRegular;
                deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Shockwave] = iAmountOfShockwaves;
                deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.OLD_Shitfire] = iAmountOfFire;
                deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.TimeSlow] = iAmountOfTimeSlows;
                deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Bombs] = iAmountOfBombs;
                deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.FireV2] = iAmountOfFires2;


                liTimeSlowIndexes.Clear();
                liShockwaveIndexes.Clear();
            }

            /// <summary>
            /// Orders the trail by planned path index. Coins are spewed in random order, but they
            /// must be eaten from the start of the path.
            /// </summary>
            public void SortSpawnedCoins()
            {
                lxCoinTrail.Sort((_EnemySpells_MimicCoin r1, _EnemySpells_MimicCoin r2) => r1.iSpawnIndex.CompareTo(r2.iSpawnIndex));
            }

            /// <summary>
            /// Tests one spot against two rules: it must lie inside recHomeRectangle, and it must
            /// be at least 50 units from every planned coin except the two most recent.
            /// </summary>
            public bool CoinCanLandHere(Vector2 v2Pos)
            {
                bool bSucceed = true;

                // During the first-direction probe the position list is empty, so only this bounds
                // check applies.
                if (!recHomeRectangle.Contains(Utility.Vector2ToPoint(v2Pos)))
                {
                    bSucceed = false;
                }

                // The last two positions are skipped. One grid step is only 37 or 45 units, which
                // is under 50, so without the skip a path could never continue from its own end.
                for (int i = 0; i < lv2CoinPositionsLeftToSpawn.Count - 2; ++i)
                {
                    if (Vector2.Distance(v2Pos, lv2CoinPositionsLeftToSpawn[i]) < 50)
                    {
                        bSucceed = false;
                    }
                }

                return bSucceed;
            }

            /// <summary>
            /// Runs on each eating landing while coins remain. The next coin gets a full bounce and
            /// the others a small one, and loose coin items nearby are thrown up with more force
            /// the closer they are.
            /// </summary>
            public void KnockUpNextCoin()
            {
                // Directions 1 and 3 add 4 to the bounce length. With time warp 1.25, 44 becomes
                // 55 and 48 becomes 60.
                int iAdvceBack = this.xOwner.byAnimationDirection == 1 || this.xOwner.byAnimationDirection == 3 ? 4 : 0;

                this.lxCoinTrail[0].Bounce((int)((44 + iAdvceBack) * this.xOwner.xRenderComponent.fAnimationTimeWarp));

                for (int i = 1; i < lxCoinTrail.Count; ++i)
                {
                    // Every coin after the first gets a smaller bounce that is given the boss's
                    // position.
                    this.lxCoinTrail[i].MiniBounce(xOwner.xTransform.v2Pos);
                }

                float fCurDistance = 10000;
                foreach (var item in Program.game.dixItemList.Values)
                {
                    if (item.enInstanceType == Item.ItemInstanceType.Coin) //Find items that are closeby, in a wider range to actual loot range)
                    {
                        // Assigns and tests the distance together. Only coin items within 100
                        // units get the knock-up.
                        if ((fCurDistance = Vector2.Distance(item.xTransform.v2Pos, xOwner.xTransform.v2Pos)) < 100)
                        {
                            // Strength falls off linearly with distance. At 25 units it is 0.75,
                            // which gives a knock-up of −3.
                            float fNewKnockUpVelocity = 1 - (fCurDistance / 100);
                            Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryRenderComponentKnockup(item.xRenderComponent, -4 * fNewKnockUpVelocity, 0.1f, 0, 0, ""), true);
                            Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryRenderComponentKnockup(item.xAnimatedRenderComponent, -4 * fNewKnockUpVelocity, 0.1f, 0, 0, ""), true);
                        }
                    }
                }

                Program.game.xCamera.SetShake(15);
            }

            /// <summary>
            /// Starts a hop toward the front coin of the trail. It snaps the direction to the
            /// nearest animation direction, computes a per-frame drift and takes the coin off the
            /// trail into xGonnaEat.
            /// </summary>
            public void JumpForNextCoin()
            {
                // The heading uses the coin's current position. The first jump after the spew uses
                // the coin's target position.
                byte byNewDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(lxCoinTrail[0].xTransform.v2Pos - this.xOwner.xTransform.v2Pos));
                this.v2RandMoveDir = Utility.AnimationDirectionToVector2(byNewDir);

                float fJumpDelay = 20;
                float fFastenUp = 1f;

                fFastenUp = 1.25f;

                if (CAS.DifficultySetting == 3)
                {
                    fFastenUp = 1.4f;
                }
                // Drift per frame is distance divided by 20/fFastenUp. For example, 60 units at
                // 1.25 gives 60/16 = 3.75 per frame. OnUpdate only applies it during rendered
                // frames 1 to 5.
                v2RandMoveDir = v2RandMoveDir * (Vector2.Distance(lxCoinTrail[0].xTransform.v2Pos, xOwner.xTransform.v2Pos) / (fJumpDelay / fFastenUp));

                this.enCurrentAction = Action.CoinTrailEatJump;
                // The jump animation for direction d is 8+d. The animation speed is set to the
                // same factor used for the drift.
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + byNewDir), Animation.CancelOptions.RestartIfPlaying);
                this.xOwner.xRenderComponent.fAnimationTimeWarp = fFastenUp;
                this.iCounter = 0;
                // The coin is held in xGonnaEat until event 2 destroys it, and it is taken off the
                // trail at once, so event 1 sees only the coins still left.
                xGonnaEat = lxCoinTrail[0];
                lxCoinTrail.RemoveAt(0);
            }

            /// <summary>
            /// Spits iAmount fireballs. The first four aim at players 0 to 3 where present, and the
            /// rest aim at random points in the home rectangle. Spell IDs come from the reserved
            /// block through iSpawnedSpellIDStart.
            /// </summary>
            public void SpitFire(int iAmount)
            {
                for (int j = 0; j < iAmount; ++j)
                {
                    // The random point is drawn on every pass, even when a player target replaces
                    // it. This keeps the number of randGoldenShower draws independent of which
                    // players exist.
                    Vector2 v2LookAtRand = Utility.RandomizePositionInsideRectangle(recHomeRectangle, randGoldenShower);

                    if (j < 4)
                    {
                        PlayerView xPeep = Program.game._Player_GetPlayerViewByNumber((byte)j);

                        if (xPeep != null)
                        {
                            // Aims at the player's believed position with a factor of 0.4.
                            v2LookAtRand = xPeep.xEntity.GetBelievedPosition(1 - 0.6f);
                        }
                    }

                    Vector2 v2TargetViewDir = Utility.Normalize(v2LookAtRand - this.xOwner.xTransform.v2Pos);
                    // The mouth position is 26 units above the feet and pushed a little toward the
                    // target. Directions 1 and 3 shift it further sideways.
                    Vector2 v2Origin = this.xOwner.xTransform.v2Pos + new Vector2(0, -26) + v2TargetViewDir * new Vector2(8, 4);

                    if (this.xOwner.byAnimationDirection == 1)
                    {
                        v2Origin.X += 40;
                    }
                    else if (this.xOwner.byAnimationDirection == 3)
                    {
                        v2Origin.X -= 25;
                    }

                    // The spell is made at the boss's feet, and its origin, target and stats are
                    // set on the lines below.
                    _EnemySpells_MimicFireSpit sSpell = (_EnemySpells_MimicFireSpit)Program.game._EntityMaster_AddSpellInstance(iSpawnedSpellIDStart++, SpellCodex.SpellTypes._EnemySpell_MimicFireSpit, this.xOwner, this.xOwner.xTransform.v2Pos, false);


                    sSpell.v2Target = v2LookAtRand;
                    sSpell.v2Origin = v2Origin;
                    sSpell.iBurnDamage = (int)(this.xOwner.xBaseStats.iATK * 0.7f);
                    // Faster on higher difficulty but never under 55. For example, difficulty 3
                    // gives 65 plus 0 to 29.
                    sSpell.iTravelTime = Math.Max(80 - CAS.DifficultySetting * 5, 55) + randGoldenShower.Next(30);
                    sSpell.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK;
                    sSpell.xAttackPhasePlayer.xStats.fKnockBack = 20;
                    sSpell.fMaxHeight = 50 + CAS.RandomInVisual.Next(30);

                    if (this.xOwner.byAnimationDirection != 0)
                    {
                        sSpell.xRenderComponent.fVirtualHeight = 40;
                    }

                    sSpell.CreateTargetIndicator();

                    // Duplicate cues are allowed only for this call, so several spits in one frame
                    // each play a sound.
                    SoundSystem.AllowDuplicateCues = true;
                    sSpell.PlaySound();
                    SoundSystem.AllowDuplicateCues = false;

                    // Only fireballs aimed at an existing player slot share their position with
                    // clients.
                    if (j < CAS.NumberOfPlayers)
                    {
                        sSpell.bSharePositionToClient = true;
                    }
                }
            }

            /// <summary>
            /// Throws iAmount bombs. While the final-shower spew has not begun, the first four
            /// bombs land on players' current positions; the others land on random points in a
            /// fixed rectangle. Dynamic IDs come from iSpawnedDynamicIDStart.
            /// </summary>
            public void SpitBombs(int iAmount)
            {
                for (int j = 0; j < iAmount; ++j)
                {
                    Vector2 v2LookAtRand = Utility.RandomizePositionInsideRectangle(new Rectangle(85, 5126, 466, 187), randGoldenShower);

                    // Once the final shower has begun, every bomb lands at a random point and none
                    // aims at a player.
                    if (j < 4 && !bGoingForFinale_AfterCoinSpew)
                    {
                        PlayerView xPeep = Program.game._Player_GetPlayerViewByNumber((byte)j);

                        if (xPeep != null)
                        {
                            v2LookAtRand = xPeep.xEntity.xTransform.v2Pos;
                        }
                    }

                    Vector2 v2TargetViewDir = Utility.Normalize(v2LookAtRand - this.xOwner.xTransform.v2Pos);
                    Vector2 v2Origin = this.xOwner.xTransform.v2Pos + new Vector2(0, -26) + v2TargetViewDir * new Vector2(8, 4);

                    if (this.xOwner.byAnimationDirection == 1)
                    {
                        v2Origin.X += 12;
                    }
                    else if (this.xOwner.byAnimationDirection == 3)
                    {
                        v2Origin.X -= 15;
                    }

                    // Normally the fuse is 120 to 239 frames and the flight 90 to 119 frames. Both
                    // are drawn from the seeded generator.
                    int iWaitFuse = 120 + randGoldenShower.Next(120);
                    int iFlightTime = 90 + randGoldenShower.Next(30);

                    // The ultimate spew uses a fixed 100-frame fuse and a shorter spread of flight
                    // times. The earlier draws still happen, so the sequence stays aligned.
                    if (enCurrentAction == Action.GoingForFinale_UltimateBombSpew)
                    {
                        iWaitFuse = 100;
                        iFlightTime = 90 + randGoldenShower.Next(15);
                    }

                    // The object is added as a DynamicTrigger and then cast to Bomb. It starts at
                    // the mouth, at the boss's height and on the boss's collider layer.
                    Bomb xBomb = (Bomb)Program.game._EntityMaster_AddDynamicEnvironment(iSpawnedDynamicIDStart++, DynamicEnvironmentCodex.ObjectTypes.DynamicTrigger, v2Origin, this.xOwner.xRenderComponent.fVirtualHeight, this.xOwner.xCollisionComponent.ibitCurrentColliderLayer);

                    xBomb.SetInfo_ArcFall(v2Origin, v2LookAtRand, 60 + CAS.RandomInVisual.Next(30), iFlightTime, iWaitFuse);
                    xBomb.fExplosionRadius = 26;

                    // As in SpitFire, only bombs aimed at an existing player slot share their arc
                    // with clients.
                    if (j < CAS.NumberOfPlayers && !bGoingForFinale_AfterCoinSpew)
                    {
                        xBomb.bShareArcFallPos = true;
                    }

                    if (this.xOwner.byAnimationDirection != 0)
                    {
                        xBomb.xRenderComponent.fVirtualHeight = 60;
                    }

                    // Bombs from the ultimate spew lose all their colliders.
                    if (enCurrentAction == Action.GoingForFinale_UltimateBombSpew)
                    {
                        xBomb.xCollisionComponent.UnregisterAll();
                    }
                }
            }

            /// <summary>
            /// Creates a burning patch of radius 15. The non-client side adds a damaging gas cloud,
            /// and every side draws the flame effects for the same time.
            /// </summary>
            public void CreateFire(Vector2 v2Pos)
            {
                 float fRadius = 15;
                 // Lifetime grows with difficulty. For example, difficulty 2 gives 1900.
                 int iExistTime = 1500 + CAS.DifficultySetting * 200;
                 

                 // Only the non-client side creates the cloud. Network sync is turned off for it,
                 // and clients only see the visual effect.
                 if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                 {
                     float fInitVel = 0f;
                     float fInitVelReduce = 0f;

                     _EnemySpells_GasCloud xSpell = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpell_GasCloud, this.xOwner, v2Pos, true, iExistTime);
                     xSpell.DisableNetwork();

                     xSpell.fVelocity = fInitVel;
                     xSpell.fVelocityMultiplier = fInitVelReduce;
                     xSpell.iDestroyAt = iExistTime;
                     ((SphereCollider)xSpell.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = fRadius;
                     // The two cloud parameters are a quarter of the boss's ATK and 120.
                     xSpell.afCloudParameters = new float[2] { this.xOwner.xBaseStats.iATK / 4, 120 };
                     xSpell.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);

                     xSpell.Setup();
                 }

                 // Runs on every side, outside the role check.
                 CreateBurningGroundEffect(v2Pos, fRadius, iExistTime);
            }

            /// <summary>
            /// Spawns 30 floor-fire effects at random points within fRadius of v2Pos. Each one
            /// fades out over iExistTime.
            /// </summary>
            public void CreateBurningGroundEffect(Vector2 v2Pos, float fRadius, int iExistTime)
            {
                for (int i = 0; i < 30; ++i)
                {
                    SortedAnimated.SortedAnimatedEffects enLookRandom = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath_FloorFire01;
                    // Distance is a uniform fraction of the radius, so flames gather toward the
                    // centre.
                    Vector2 v2CurPart = v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * fRadius;

                    SortedAnimated xAn = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2CurPart, enLookRandom, RenderMaster.SubRenderLayer.Unregistered));
                    // A random start tick keeps the flames out of step with each other.
                    xAn.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(200);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xAn.xRenderComponent, 15, iExistTime, xAn), false);
                }
            }

            /// <summary>
            /// Sends out iAmountMos straight shockwaves from the boss. Indexes 0 to 3 go along the
            /// axes, 4 to 6 diagonally, and any higher index on the remaining diagonal. Spell IDs
            /// are iSpellIDStart+index, so callers must advance their ID counter by the amount
            /// used.
            /// </summary>
            public void CreateShockwaves(ushort iSpellIDStart, int iAmountMos, bool bUseClientDelay = true)
            {
                

                for (int iShock = 0; iShock < iAmountMos; ++iShock)
                {
                    // Speed is 3, or 4 above difficulty 1.
                    float fSpeed = 3 + (CAS.DifficultySetting > 1 ? 1 : 0);

                    // This default is replaced on every pass by the chain below.
                    Vector2 v2Dir = new Vector2(-1, 0);

                    if (iShock == 0)
                    {
                        v2Dir = new Vector2(0, -1);
                    }
                    else if (iShock == 1)
                    {
                        v2Dir = new Vector2(1, 0);
                    }
                    else if (iShock == 2)
                    {
                        v2Dir = new Vector2(0, 1);
                    }
                    else if (iShock == 3)
                    {
                        v2Dir = new Vector2(-1, 0);
                    }
                    else if (iShock == 4)
                    {
                        v2Dir = Utility.Normalize(new Vector2(0.5f, 0.5f));
                    }
                    else if (iShock == 5)
                    {
                        v2Dir = Utility.Normalize(new Vector2(-0.5f, 0.5f));
                    }
                    else if (iShock == 6)
                    {
                        v2Dir = Utility.Normalize(new Vector2(0.5f, -0.5f));
                    }
                    else
                    {
                        v2Dir = Utility.Normalize(new Vector2(-0.5f, -0.5f));
                    }

                    _EnemySpells_LinearShockwave sSpell;
                    // Both branches make the same call with the same arguments.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        sSpell = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellIDStart + iShock), SpellCodex.SpellTypes._EnemySpell_MimicLinearShockwave, this.xOwner, this.xOwner.xTransform.v2Pos, false, fSpeed, v2Dir.X, v2Dir.Y);
                    }
                    else
                    {
                        sSpell = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellIDStart + iShock), SpellCodex.SpellTypes._EnemySpell_MimicLinearShockwave, this.xOwner, this.xOwner.xTransform.v2Pos, false, fSpeed, v2Dir.X, v2Dir.Y);
                    }

                    // When asked, clients move the wave ahead by 80% of their frame delay to make
                    // up for lag.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        if (bUseClientDelay)
                        {
                            sSpell.iClientCompensationFrames = (int)(CAS.ClientDelayInFrames * 0.8f);
                        }
                    }

                    // Each side simulates the wave itself, with no network updates.
                    sSpell.bSendNetworkUpdates = false;

                    sSpell.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;
                    sSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                    sSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    sSpell.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iBaseATK;
                    sSpell.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                    sSpell.xAttackPhasePlayer.xStats.fKnockBack = 30;

                    // Each wave is destroyed at 600 and moves along v2Dir at fSpeed.
                    sSpell.iDestroyAt = 600;
                    sSpell.v2Direction = v2Dir;
                    sSpell.fVelocity = fSpeed;
                }
            }

            /// <summary>
            /// Throws 30 dust clouds from random points inside the movement box. Each drifts
            /// outward from the boss's centre.
            /// </summary>
            public void LandingParticles()
            {
                BoxCollider xBor = (BoxCollider)this.xOwner.xCollisionComponent.xMovementCollider;

                for (int i = 0; i < 30; ++i)
                {
                    // A random point in the box, shifted so the box is centred on its world
                    // position.
                    Vector2 v2Offset = new Vector2(CAS.RandomInVisual.Next(xBor.iWidth), CAS.RandomInVisual.Next(xBor.iHeight));
                    v2Offset = v2Offset - new Vector2(xBor.iWidth, xBor.iHeight) / 2;
                    v2Offset += xBor.WorldPosition;

                    // One value is drawn and thrown away before the values that are used.
                    Random rand = Program.GetTheGame().randomInVisual;
                    rand.NextDouble();

                    Vector2 v2DirDiff = Utility.Normalize((v2Offset - this.xOwner.xTransform.v2Pos));

                    float fRScale = (float)rand.NextDouble();

                    _Effect_MovingAnimated xEff = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Offset, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01, v2DirDiff, 20 + (int)(5 * fRScale), 10, 0.97f));
                    ((AnimatedRenderComponent)xEff.xRenderComponent).fAnimationTimeWarp = 1.3f;
                    xEff.fRotationMod = (float)rand.NextDouble() * 0.5f - 0.25f;
                    xEff.xRenderComponent.fScale = 1.5f;
                }
            }

            /// <summary>
            /// Shows a hit spark where an unshielded hit lands when effects are on. The spark
            /// follows the transform of the stats' owner and draws 10 units up.
            /// </summary>
            public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
            {
                if (!xAtColData.bShielded)
                {
                    if (Program.game.bEffectsOn)
                    {
                        IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                        xEffect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                        // The spark is attached to the hit's transform, so it moves with what was
                        // hit.
                        xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                        xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                    }
                }
            }

            /// <summary>
            /// Being hit wakes a sleeping boss, exactly as a taunt does, and raises aggro to at
            /// least 500.
            /// </summary>
            public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
            {
                base.OnHitByAttack(xAtColData, xAtPhase);

                // Tells clients to wake before starting the local wake-up animation and timer.
                if (this.enCurrentAction == Action.Sleeping)
                {
                    this.SendClientInstruction(2);
                    this.xOwner.xRenderComponent.SwitchAnimation(101);
                    this.enCurrentAction = Action.WakeUp;
                    this.iCounter = 0;
                    this.bActive = true;
                }

                // Below 10% HP further damage has no effect until the flag is cleared again.
                if (this.xOwner.xBaseStats.HPAsPercentage < 0.1f)
                {
                    this.xOwner.xBaseStats.bDamageIneffective = true;
                }

                this.fAggroDistance = Math.Max(this.fAggroDistance, 500);
            }

            /// <summary>
            /// Reads messages the server sent for this boss. The first byte selects the kind of
            /// message.
            /// </summary>
            public override void OnAdvancedNetworkMessage(InMessage msg)
            {
                byte byCallBack = msg.ReadByte();

                if (byCallBack == 0) //PLayer locked onto
                {
                    // A null actor means the target was dropped, so the boss goes back to Chillin
                    // with a fresh counter.
                    this.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

                    if (this.xPlayerLockedOnto == null)
                    {
                        this.ChangeAction(Action.Chillin);
                        this.iCounter = 0;
                    }
                }
                else if (byCallBack == 1) //Change Action
                {
                    // ChangeAction clears sSubAction, and the value read from the message then
                    // replaces it. The last boolean asks for the counter to be reset.
                    Action enAction = (Action)msg.ReadInt32();
                    ChangeAction(enAction);

                    this.sSubAction = msg.ReadString();

                    if (msg.ReadBoolean())
                    {
                        this.iCounter = 0;
                    }
                }
            }

            /// <summary>
            /// Taunting wakes a sleeping boss like a hit does, but clients only run the base
            /// handling and wait for instruction 2.
            /// </summary>
            public override void OnTaunted(WorldActor xTauntSource)
            {
                base.OnTaunted(xTauntSource);

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

                if (this.enCurrentAction == Action.Sleeping)
                {
                    this.SendClientInstruction(2);
                    this.xOwner.xRenderComponent.SwitchAnimation(101);
                    this.enCurrentAction = Action.WakeUp;
                    this.iCounter = 0;
                    this.bActive = true;
                }
            }

            /// <summary>
            /// Carries out numbered commands from the server. 0 kill, 1 start the finale hops, 2
            /// wake, 3 golden shower plan, 4 jump at a player, 5 jump target or landing position, 6
            /// final shower, 7 final shower over. Parameter order must match each
            /// SendClientInstruction call.
            /// </summary>
            public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
            {
                if (byInstructionID == 0) //Kill
                {
                    this.Kill();
                    return;
                }
                else if (byInstructionID == 1) //Start procedure Boss Death
                {
                    // Same as the server's own finale start in event 7: ten chained hops toward
                    // the end point.
                    bGoingForFinale = true;
                    this.enCurrentAction = Action.JumpStart;
                    this.xOwner.xRenderComponent.SwitchAnimation(40);
                    this.iJumpChainsLeft = 10;
                    // Ask for 80% of the client delay in extra catch-up updates.
                    this.iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.8f);
                }
                else if (byInstructionID == 2) //Wakeup
                {
                    // A zero prediction makes the next jump use only the server target.
                    this.v2JumpTarget_ClientPrediction = Vector2.Zero;
                    this.xOwner.xRenderComponent.SwitchAnimation(101);
                    this.enCurrentAction = Action.WakeUp;
                    this.iCounter = 0;
                    this.bActive = true;
                }
                else if (byInstructionID == 3) //Start spawning coins: PrepareGoldenShower()
                {
                    // The shower clears the damage immunity set below 10% HP.
                    this.xOwner.xBaseStats.bDamageIneffective = false;
                    // Layout matches afContent in PrepareGoldenShower: [0] level, [1] seed, [2]
                    // small coin item ID start, [3] spell ID start, [4] dynamic ID start, then x,y
                    // pairs for each main coin.
                    this.iGoldenShowerLevel = (int)afParams[0];
                    randGoldenShower = new System.Random((int)afParams[1]);
                    this.iMiniCoinSpewItemStartID = (ushort)afParams[2];
                    iSpawnedSpellIDStart = (ushort)afParams[3];
                    iSpawnedDynamicIDStart = (ushort)afParams[4];
                    this.lv2CoinPositionsLeftToSpawn.Clear();

                    // For example, 45 parameters give (45−5)/2 = 20 coin positions.
                    for (int i = 0; i < (afParams.Length - 5) / 2; ++i)
                    {
                        this.lv2CoinPositionsLeftToSpawn.Add(new Vector2(afParams[5 + i * 2], afParams[6 + i * 2]));
                    }

                    lv2MiniCoinPositionesLeftToSpawn.Clear();
                    // The client builds its own small-coin positions between the received main
                    // coins, with offsets from its own logic Random.
                    for (int i = 0; i < lv2CoinPositionsLeftToSpawn.Count - 1; ++i)
                    {
                        lv2MiniCoinPositionesLeftToSpawn.Add(Vector2.Lerp(lv2CoinPositionsLeftToSpawn[i], lv2CoinPositionsLeftToSpawn[i + 1], 0.33333f) + Utility.RandomizeVector2Direction(CAS.RandomInLogic));
                        lv2MiniCoinPositionesLeftToSpawn.Add(Vector2.Lerp(lv2CoinPositionsLeftToSpawn[i], lv2CoinPositionsLeftToSpawn[i + 1], 0.66666f) + Utility.RandomizeVector2Direction(CAS.RandomInLogic));
                    }

                    // Must run after the positions are filled, since it rebuilds the index lists
                    // from them.
                    ResetGoldenShower();

                    this.xOwner.xRenderComponent.SwitchAnimation(30);
                    this.iCounter = 0;
                    // Catch up the full client delay for the shower.
                    this.iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 1f);
                }
                else if (byInstructionID == 4) //Jump at player
                {
                    v2JumpTarget_ClientPrediction = Vector2.Zero;
                    // The boss is placed at the server's start position first, so both sides jump
                    // from the same origin.
                    this.xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                    // The number arrives as float and is cast back to a byte to look up the
                    // player.
                    PlayerEntity xPlayer = Program.game._Player_GetPlayerViewByNumber((byte)afParams[2], true).xEntity;

                    this.xPlayerLockedOnto = xPlayer;

                    this.enCurrentAction = Action.JumpStart;
                    this.xOwner.xRenderComponent.SwitchAnimation(40);
                    // Same chain length the server uses for a jump at a player.
                    this.iJumpChainsLeft = 2;

                    this.iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.8f);
                }
                else if (byInstructionID == 5) //Switch Jump
                {
                    // While a jump-start animation (40 to 42) is playing, the parameters become
                    // the real jump target. During the landing animation 43 they instead set the
                    // final position. At other times the instruction is ignored.
                    if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 40, 42)) //Jump Start
                    {
                        v2JumpTarget = new Vector2(afParams[0], afParams[1]);
                        return;
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 43) //Jump End
                    {
                        xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                        return;
                    }
                }
                else if (byInstructionID == 6) //Spawn Shower after having trapped the player between Bomb walls
                {
                    // The position is set before the path is built. The ID starts arrive in the
                    // order mini item, dynamic, spell, which differs from instruction 3.
                    this.xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                    SetCoinPositionsForFinalShower();

                    this.iClientDelayToCover = CAS.ClientDelayInFrames;
                    iMiniCoinSpewItemStartID = (ushort)afParams[2];
                    iSpawnedDynamicIDStart = (ushort)afParams[3];
                    iSpawnedSpellIDStart = (ushort)afParams[4];
                }
                else if (byInstructionID == 7) //Final Shower is over
                {
                    // Mirrors what the server does in event 7 when the final spew is over.
                    this.xOwner.xRenderComponent.SwitchAnimation(30);

                    this.iCounter = 0;
                    // Gives the bagman stored at key 1 instruction 0, as the server does.
                    Program.game.xEntityMaster.dbyxBagmen[1].OnInstruction(0);

                    this.iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.5f);

                    // Sets all three finale flags, so this client's next spew becomes the ultimate
                    // bomb spew.
                    bGoingForFinale = bGoingForFinale_AfterCoinSpew = bGoingForFinale_LastJump = true;
                }
            }

            /// <summary>
            /// Handles animation events. The first value picks the event: 0 eating landing, 1 jump
            /// again or stop, 2 swallow coin, 3 shadow or collision change, 4 take-off, 5 pick
            /// target, 6 landing from a player jump, 7 decide the next move, 8 start spew, 9 spew
            /// animation, 10 eat sound. Events are ignored while the boss is inactive.
            /// </summary>
            public override void OnAnimationCallback(AnimationInstruction xIns)
            {
                if (!bActive)
                {
                    return;
                }

                if (xIns.xEvent.afAlterableValues[0] == 0) //Landing of a coin-eating jump
                {
                    // The next coin is knocked up only while coins remain.
                    if (lxCoinTrail.Count > 0)
                    {
                        this.KnockUpNextCoin();
                    }

                    this.LandingParticles();

                    // This damaging hitbox is a clone of the movement box, 4 units shorter.
                    // OnUpdate removes it two frames later.
                    xJumpAttackPhase = new AttackPhase(this.xOwner);
                    xJumpAttackPhase.xStats.fKnockBack = 40;
                    xJumpAttackPhase.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    xJumpAttackPhase.xStats.fDamageModifier = 1.35f;
                    xJumpAttackPhase.xStats.bKnockBackOwner = false;
                    xJumpAttackPhase.xStats.iBreakingPower = 5;
                    xJumpAttackPhase.xStats.bKnockbackShieldRedistribution = false;
                    xJumpAttackPhase.xStats.bIgnoreShield = false;

                    xJumpAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                    BoxCollider xNew = (BoxCollider)((BoxCollider)xOwner.xCollisionComponent.xMovementCollider).Clone(xOwner.xTransform);
                    xNew.xAttackPhase = xJumpAttackPhase;
                    xNew.iHeight -= 4;

                    xJumpAttackPhase.lxCurrentColliders.Add(xNew);
                    xJumpAttackPhase.RegisterCurrent();
                    iUnregisterJumpAttackIn = 2;

                    if (xGonnaEat != null)
                    {
                        if (xGonnaEat.enCoinType == _EnemySpells_MimicCoin.CoinType.Shockwave)
                        {
                            // Eight waves use eight IDs, so the counter moves on by 8. The
                            // shower's spell ID reservation includes this.
                            CreateShockwaves(iSpawnedSpellIDStart, 8, false);
                            iSpawnedSpellIDStart += 8;
                            Program.game.xSoundSystem.PlayCue("MimicMini_Shockwave", this.xOwner.xTransform.v2Pos);
                        }
                        else if (xGonnaEat.enCoinType == _EnemySpells_MimicCoin.CoinType.Bombs)
                        {
                            // The bomb spit waits for the take-off event (3, sub-value 3).
                            enDelayedCoinAction = _EnemySpells_MimicCoin.CoinType.Bombs; //Bomb spew-out after airborne
                        }
                        else if (xGonnaEat.enCoinType == _EnemySpells_MimicCoin.CoinType.OLD_Shitfire)
                        {
                            // Fire is left on this landing and the next two.
                            iSpawnFireTheNextXJumps = 3;
                        }
                        else if (xGonnaEat.enCoinType == _EnemySpells_MimicCoin.CoinType.FireV2)
                        {
                            enDelayedCoinAction = _EnemySpells_MimicCoin.CoinType.FireV2; //'Bullet'-Spew-out after airborne
                        }
                        else if (xGonnaEat.enCoinType == _EnemySpells_MimicCoin.CoinType.TimeSlow)
                        {
                            // When the TaiMing_MimicBattle bagman exists, it gets instruction 40.
                            Bagmen.TaiMing_MimicBattle xTM = Program.game._EntityMaster_GetBagmanOfType<Bagmen.TaiMing_MimicBattle>();

                            if (xTM != null)
                            {
                                xTM.OnInstruction(40);
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                            Program.game.xSoundSystem.PlayCue("MimicMedium_EatHourglass", this.xOwner.xTransform.v2Pos);

                            // The server applies the slow to every player, while a client applies
                            // it only to its local player.
                            foreach (var item in Program.game.dixPlayers.Values) //Consume the timeslow
                            {
                                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || item == CAS.LocalPlayer)
                                {
                                    Program.game._EntityMaster_AddWatcher(new Watchers.TimedSlow(item, 0.5f, 300, 180), true);
                                }
                            }
                        }
                    }

                    // The test uses the value before it is lowered. Starting from 3, it passes at
                    // 3, 2 and 1 and then fails; lower values keep failing.
                    if (iSpawnFireTheNextXJumps-- > 0)
                    {
                        CreateFire(this.xOwner.xTransform.v2Pos + new Vector2(-30, 0));
                        CreateFire(this.xOwner.xTransform.v2Pos + new Vector2(0, 0));
                        CreateFire(this.xOwner.xTransform.v2Pos + new Vector2(30, 0));
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == 1) //Decide if we want to land or jump again, animation: 42 --> 43
                {
                    // If coins remain, jump again at once. Otherwise land, play an animation
                    // chosen by direction, and go back to Chillin with a fresh counter.
                    if (lxCoinTrail.Count > 0)
                    {
                        JumpForNextCoin();
                    }
                    else
                    {
                        // Direction 2 uses animation 2, and any other direction d uses 50+d.
                        if (this.xOwner.byAnimationDirection == 2)
                        {
                            this.xOwner.xRenderComponent.SwitchAnimation(2);
                        }
                        else
                        {
                            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection + 50), Animation.CancelOptions.RestartIfPlaying);
                        }

                        this.enCurrentAction = Action.Chillin;
                        this.iCounter = 0;
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == 2) //Eat actual coin
                {
                    // The eaten coin is hidden at once and destroyed later.
                    if (this.xGonnaEat != null)
                    {
                        this.xGonnaEat.bToBeDestroyed = true;
                        this.xGonnaEat.xRenderComponent.fAlpha = 0;
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == 3)
                {
                    // Sub-values 0 and 1 hide or show the shadow. Sub-values 2 and 3 switch
                    // movement collision to non-flying or flying.
                    if (xIns.xEvent.afAlterableValues[1] == 0)
                    {
                        this.xShadow.fAlpha = 0;
                    }
                    else if (xIns.xEvent.afAlterableValues[1] == 1)
                    {
                        this.xShadow.fAlpha = 1;
                    }

                    if (xIns.xEvent.afAlterableValues[1] == 2)
                    {
                        this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonFlying);
                    }
                    else if (xIns.xEvent.afAlterableValues[1] == 3)
                    {
                        this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Flying);

                        // A bomb or FireV2 coin eaten at the last landing is spat out now, at
                        // take-off.
                        if (this.enDelayedCoinAction == _EnemySpells_MimicCoin.CoinType.Bombs)
                        {
                            SpitBombs(BombsPerSpit);
                            Program.game.xSoundSystem.PlayCue("MimicMedium_BombSpit", this.xOwner.xTransform);
                        }
                        else if (this.enDelayedCoinAction == _EnemySpells_MimicCoin.CoinType.FireV2)
                        {
                            SpitFire(FireballsPerSpit);
                        }

                        // Reset to Regular, the "nothing pending" value, so each held effect fires
                        // only once.
                        this.enDelayedCoinAction = _EnemySpells_MimicCoin.CoinType.Regular;
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == 4) //Flying / travelling animation for jump
                {
                    // All colliders are set to flying for the airborne part, and iCounter
                    // restarts, which drives the position blend in OnUpdate.
                    this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Flying);
                    this.xOwner.xRenderComponent.SwitchAnimation(42);
                    this.enCurrentAction = Action.JumpInAir;
                    this.iCounter = 0;
                }
                else if (xIns.xEvent.afAlterableValues[0] == 5) //Pick jump target (for jump at player instead of golden shower)
                {
                    // The player is not changed mid-chain. The chosen target is sent so clients
                    // replace their prediction.
                    this.PickJumpTarget(false);
                    this.SendClientInstruction(5, v2JumpTarget.X, v2JumpTarget.Y);
                }
                else if (xIns.xEvent.afAlterableValues[0] == 6) //Collide & Landing
                {
                    // All colliders are set back to non-flying to close the air phase begun in
                    // event 4.
                    this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.NonFlying);
                    this.LandingParticles();
                    Program.game.xCamera.SetShake(20);

                    // Only the non-client side creates the landing hitbox. It lasts 4 frames,
                    // where the eating landing's lasts 2.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xJumpAttackPhase = new AttackPhase(this.xOwner);
                        xJumpAttackPhase.xStats.fKnockBack = 40;
                        xJumpAttackPhase.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                        xJumpAttackPhase.xStats.fDamageModifier = 1.35f;
                        xJumpAttackPhase.xStats.bKnockBackOwner = false;
                        xJumpAttackPhase.xStats.iBreakingPower = 5;
                        xJumpAttackPhase.xStats.bKnockbackShieldRedistribution = false;
                        xJumpAttackPhase.xStats.bIgnoreShield = false;

                        xJumpAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                        BoxCollider xNew = (BoxCollider)((BoxCollider)xOwner.xCollisionComponent.xMovementCollider).Clone(xOwner.xTransform);
                        xNew.xAttackPhase = xJumpAttackPhase;

                        xJumpAttackPhase.lxCurrentColliders.Add(xNew);
                        xJumpAttackPhase.RegisterCurrent();
                        iUnregisterJumpAttackIn = 4;
                    }

                    // The last finale hop has landed: the server builds the final shower, reserves
                    // ID blocks and sends them. Clients play the landing and wait for instruction
                    // 6.
                    if (this.bGoingForFinale_LastJump)
                    {
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            this.xOwner.xRenderComponent.SwitchAnimation(43);
                            return;
                        }

                        SetCoinPositionsForFinalShower();
                        // IDs are reserved by moving the global pools forward by the block size,
                        // so other spawns cannot use them.
                        this.iMiniCoinSpewItemStartID = Item.iIDPool;
                        Item.iIDPool += (ushort)this.lv2MiniCoinPositionesLeftToSpawn.Count;

                        this.iSpawnedDynamicIDStart = DynamicEnvironment.iIDPool;
                        // The formula matches PrepareGoldenShower and uses the doubled
                        // final-shower counts.
                        DynamicEnvironment.iIDPool += (ushort)(this.deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Bombs] * (BombsPerSpit + 1) + 25); //extra bombs for the final spew

                        this.iSpawnedSpellIDStart = ISpellInstance.iIDPool;
                        ISpellInstance.iIDPool += (ushort)(this.lv2CoinPositionsLeftToSpawn.Count + (this.deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Shockwave] + 1) * 8 +  this.deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.FireV2] * FireballsPerSpit + 25); //extra for the final spew

                        // Parameter order here is mini item, dynamic, spell.
                        // InstructionsFromServer reads instruction 6 in the same order.
                        this.SendClientInstruction(6, this.xOwner.xTransform.v2Pos.X, this.xOwner.xTransform.v2Pos.Y, this.iMiniCoinSpewItemStartID, this.iSpawnedDynamicIDStart, this.iSpawnedSpellIDStart); 
                    }
                    else if(iJumpChainsLeft > 0) //Chain again
                    {
                        // Chain on: spend one hop, pick a new target without switching player,
                        // play animation 41 and send the target.
                        this.enCurrentAction = Action.JumpStart;
                        iJumpChainsLeft--;
                        PickJumpTarget(false);

                        this.xOwner.xRenderComponent.SwitchAnimation(41);
                        this.SendClientInstruction(5, v2JumpTarget.X, v2JumpTarget.Y); 
                    }
                    else //End of chain
                    {
                        // Ending a chain also cancels any leftover fire landings.
                        iSpawnFireTheNextXJumps = 0;

                        this.xOwner.xRenderComponent.SwitchAnimation(43);

                        this.enCurrentAction = Action.Chillin;
                        this.iCounter = 0;
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == 7) //Decide if we want to start another coin-eat spree at full health, eat a coin or to spew our final spew
                {
                    // After the final spew, the server ends the fight: animation 30, bagman
                    // instruction 0 and instruction 7 to clients. Clients only return and wait for
                    // that instruction.
                    if (this.bGoingForFinale_AfterCoinSpew)
                    {
                        //Spew queen done or all out of things to spew!
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            this.xOwner.xRenderComponent.SwitchAnimation(30);

                            this.iCounter = 0;
                            Program.game.xEntityMaster.dbyxBagmen[1].OnInstruction(0);
                            SendClientInstruction(7);
                        }

                        return;
                    }

                    // Within the first 100 frames, animation 2 restarts if the landing animation
                    // 43 is still playing or the current one is past frame 20.
                    if (this.iCounter < 100)
                    {
                        if (this.xOwner.xRenderComponent.iActiveAnimation == 43 || this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame > 20)
                        {
                            this.xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                        }
                    }

                    // After a spew, the first eating jump starts here toward the first coin's
                    // target position. It uses animation 20+direction and no drift, and later hops
                    // go through JumpForNextCoin.
                    if (this.enCurrentAction == Action.GoldenShowerEnd)
                    {
                        if (this.iCounter >= 0)
                        {
                            // After SortSpawnedCoins, index 0 is the lowest path index.
                            Vector2 v2Direction = Utility.Normalize(lxCoinTrail[0].v2TargetPos - this.xOwner.xTransform.v2Pos);
                            byte byAnimationDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction);
                            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + byAnimationDir));

                            float fTimewarp = 1f;
                            fTimewarp = 1.25f;

                            if (CAS.DifficultySetting == 3)
                            {
                                fTimewarp = 1.4f;
                            }

                            this.xOwner.xRenderComponent.fAnimationTimeWarp = fTimewarp;
                            this.enCurrentAction = Action.CoinTrailEatJump;
                            this.iCounter = 0;

                            v2RandMoveDir = Vector2.Zero;

                            // During the finale, eating the final shower's coins marks the
                            // spew-done stage and sets the game-over tip.
                            if (this.bGoingForFinale_LastJump)
                            {
                                this.bGoingForFinale_AfterCoinSpew = true;
                                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
                                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBMimic_LastStand");
                            }
                        }

                        return;
                    }

                    // All further decisions belong to the non-client side.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        return;
                    }

                    // Below 30% HP the finale starts: ten hops toward the end point, with clients
                    // told through instruction 1.
                    if (this.xOwner.xBaseStats.HPAsPercentage < 0.3f)
                    {
                        //Death
                        this.bGoingForFinale = true;
                        this.enCurrentAction = Action.JumpStart;
                        this.xOwner.xRenderComponent.SwitchAnimation(40);
                        this.iJumpChainsLeft = 10;
                        this.SendClientInstruction(1);
                    }
                    else
                    {
                        //Golden SHower again

                        int iSpitAnotherShowerTime = 60; //After this amount of chomp jump chain he will be back on track!

                        // The wait grows by 80 frames while HP is above 1.25 − 0.25 × showers. For
                        // example, after 2 showers the threshold is 0.75, so 80% HP waits 140
                        // frames and 70% waits 60.
                        if (this.xOwner.xBaseStats.HPAsPercentage > 1.25f - this.iAmountOfShowers * 0.25f)
                        {
                            iSpitAnotherShowerTime += 80;
                        }

                        // Acts only from Chillin and once the wait has passed. Otherwise this
                        // event does nothing.
                        if (this.enCurrentAction == Action.Chillin && this.iCounter >= iSpitAnotherShowerTime)
                        {
                            // With no jump sequences left, a new shower starts. Otherwise one
                            // sequence is spent on a two-hop jump at the closest target.
                            if (this.iJumpChainsBeforeCoinSpew <= 0)
                            {
                                //Golden Shower
                                this.PrepareGoldenShower();
                            }
                            else
                            {
                                iJumpChainsBeforeCoinSpew--;

                                this.enCurrentAction = Action.JumpStart;
                                this.xOwner.xRenderComponent.SwitchAnimation(40);
                                this.iJumpChainsLeft = 2;

                                this.PickJumpTarget();

                                // The instruction goes to clients only when a target exists. It
                                // carries the start position and that player's server number.
                                if (this.xPlayerLockedOnto != null)
                                {
                                    this.SendClientInstruction(4, this.xOwner.xTransform.v2Pos.X, this.xOwner.xTransform.v2Pos.Y, ((PlayerEntity)this.xPlayerLockedOnto).byPlayerNumberOnServer);
                                }
                            }
                        }
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == 8) //Gimme a good spew
                {
                    // A spew during the finale's spew-done stage becomes the ultimate bomb spew.
                    // Any other spew is the golden shower spew.
                    if (!bGoingForFinale_AfterCoinSpew)
                    {
                        enCurrentAction = MimicStageB_AI.Action.GoldenShowerSpew;
                    }
                    else
                    {
                        enCurrentAction = MimicStageB_AI.Action.GoingForFinale_UltimateBombSpew;
                    }

                    iCounter = 0;

                    xGonnaEat = null;
                    // The loop cue is kept, so it can be paused for stasis and stopped when the
                    // spew ends.
                    this.cueSpewLoop = Program.game.xSoundSystem.PlayCue("MimicMedium_SpewLoop", this.xOwner.xTransform);
                }
                else if (xIns.xEvent.afAlterableValues[0] == 9) //Play SPew animation of remaining mouth
                {
                    // The spew animation for direction d is 24+d, restarted at the current time
                    // warp.
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(24 + this.xOwner.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, this.xOwner.xRenderComponent.fAnimationTimeWarp);
                    this.xShadow.fAlpha = 1;
                }
                else if (xIns.xEvent.afAlterableValues[0] == 10) //Play sound
                {
                    // No sound plays when nothing is being eaten. Bomb and FireV2 coins use the
                    // swallow sound.
                    if(this.xGonnaEat != null)
                    {
                        if (this.xGonnaEat.enCoinType == _EnemySpells_MimicCoin.CoinType.FireV2 || this.xGonnaEat.enCoinType == _EnemySpells_MimicCoin.CoinType.Bombs)
                        {
                            Program.game.xSoundSystem.PlayCue("MimicMedium_EatDSwallow", this.xOwner.xTransform);
                        }
                        else
                        {
                            Program.game.xSoundSystem.PlayCue("MimicMedium_Eat", this.xOwner.xTransform);
                        }
                    }
                    
                }
            }

            /// <summary>
            /// Pauses the spew loop and passes stasis on to the coin being eaten and every coin on
            /// the trail. Nothing happens while the boss is frozen.
            /// </summary>
            public override void OnStasisEnter()
            {
                if(this.xOwner.bFrozen)
                {
                    return;
                }

                if (cueSpewLoop != null && cueSpewLoop.xCue.IsPlaying)
                {
                    this.cueSpewLoop.xCue.Pause();
                }

                if (xGonnaEat != null)
                {
                    this.xGonnaEat.OwnerEnterStasis();
                }

                for (int i = 0; i < lxCoinTrail.Count; ++i)
                {
                    this.lxCoinTrail[i].OwnerEnterStasis();
                }
            }

            /// <summary>
            /// The reverse of OnStasisEnter, skipped under the same frozen condition.
            /// </summary>
            public override void OnStasisExit()
            {
                if (this.xOwner.bFrozen)
                {
                    return;
                }

                if (cueSpewLoop != null && cueSpewLoop.xCue.IsPaused)
                {
                    this.cueSpewLoop.xCue.Resume();
                }


                if (xGonnaEat != null)
                {
                    this.xGonnaEat.OwnerExitStasis();
                }

                for (int i = 0; i < lxCoinTrail.Count; ++i)
                {
                    this.lxCoinTrail[i].OwnerExitStasis();
                }
            }

            /// <summary>
            /// Reports the render component of the coin being eaten while it is alive. The list is
            /// empty once the coin is gone or marked for destruction.
            /// </summary>
            public override List<RenderComponent> GetAttachedRendercomponents()
            {
                if (this.xGonnaEat == null || this.xGonnaEat.bToBeDestroyed)
                {
                    return new List<RenderComponent>();
                }

                return new List<RenderComponent>() { this.xGonnaEat.xRenderComponent };
            }

            /// <summary>
            /// Starts a golden shower on the non-client side. It plans a 20-coin path; if no path
            /// fits, it falls back to a two-hop jump. Otherwise it resets counts, picks the level
            /// from HP, seeds the generator, reserves ID blocks and sends everything to clients as
            /// instruction 3.
            /// </summary>
            public void PrepareGoldenShower()
            {
                // Coins left on the trail are marked for destruction before planning.
                for (int i = 0; i < this.lxCoinTrail.Count; ++i)
                {
                    this.lxCoinTrail[i].bToBeDestroyed = true;
                }

                this.xOwner.xRenderComponent.SwitchAnimation(30);
                this.iCounter = 0;

                byTriedButFailedShowerDirection = 4;
                iGoldenShowerPlanRetries = 0;
                // Clearing the failed direction and the retry count first lets the planner try all
                // four directions afresh.
                DetermineCoinSpawnPositions(20);

                // An empty list means no direction had three free cells, so the boss does a
                // two-hop jump instead.
                if (lv2CoinPositionsLeftToSpawn.Count == 0) //No direction had room for coins, jump instead
                {
                    iJumpChainsBeforeCoinSpew--;

                    this.enCurrentAction = Action.JumpStart;
                    this.xOwner.xRenderComponent.SwitchAnimation(40);
                    this.iJumpChainsLeft = 2;
                    return;
                }

                // Counted only when a shower really starts. Event 7 uses it for its wait.
                iAmountOfShowers++;

                ResetGoldenShower();

                // Above 80% HP the level is 1, above 60% it is 2, otherwise 3.
                if (this.xOwner.xBaseStats.HPAsPercentage > 0.8f)
                {
                    this.iGoldenShowerLevel = 1;
                }
                else if (this.xOwner.xBaseStats.HPAsPercentage > 0.6f)
                {
                    this.iGoldenShowerLevel = 2;
                }
                else
                {
                    this.iGoldenShowerLevel = 3;
                }

                // Seeds are 0 to 9999. The seed is stored in a float for sending and cast back on
                // the client.
                int iSeed = CAS.RandomInLogic.Next(10000);
                this.randGoldenShower = new Random(iSeed);

                // Reserves one block of dynamic IDs. For example, 2 bomb coins reserve 2 × (8+1) +
                // 25 = 43 IDs.
                this.iSpawnedDynamicIDStart = DynamicEnvironment.iIDPool;
                DynamicEnvironment.iIDPool += (ushort)(this.deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Bombs] * (BombsPerSpit + 1) + 25); //extra bombs for the final spew

                // One spell ID per main coin, 8 per shockwave coin plus 8 more, and 3 per FireV2
                // coin, plus 25 spare. For example, 20 coins, 3 shockwaves and 2 FireV2 give 20 +
                // 32 + 6 + 25 = 83.
                this.iSpawnedSpellIDStart = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += (ushort)(this.lv2CoinPositionsLeftToSpawn.Count + (this.deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Shockwave] + 1) * 8 + this.deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.FireV2] * FireballsPerSpit + 25); //extra for the final spew

                // One item ID per small-coin position.
                this.iMiniCoinSpewItemStartID = Item.iIDPool;
                Item.iIDPool += (ushort)this.lv2MiniCoinPositionesLeftToSpawn.Count;

                float[] afContent = new float[lv2CoinPositionsLeftToSpawn.Count * 2 + 5];
                afContent[0] = this.iGoldenShowerLevel;
                afContent[1] = iSeed;
                afContent[2] = iMiniCoinSpewItemStartID;

                afContent[3] = iSpawnedSpellIDStart;
                afContent[4] = iSpawnedDynamicIDStart;

                for (int i = 0; i < lv2CoinPositionsLeftToSpawn.Count; ++i)
                {
                    afContent[i * 2 + 5] = lv2CoinPositionsLeftToSpawn[i].X;
                    afContent[i * 2 + 5 + 1] = lv2CoinPositionsLeftToSpawn[i].Y;
                }


                // Sent after all IDs are reserved, so clients start their counters at the same
                // values.
                this.SendClientInstruction(3, afContent);
            }

            /// <summary>
            /// Sets v2JumpOrigin and v2JumpTarget for one hop. During the finale it hops toward a
            /// fixed point in steps of at most 150. Otherwise it targets a player's believed
            /// position, leading them on difficulty 3. A hop is never longer than 150 units.
            /// </summary>
            public void PickJumpTarget(bool bAllowChange = true)
            {
                // Finale hops go at most 150 units toward the end point. For example, from 400
                // units away the target is 150 units along the line. Within 150 the hop lands on
                // the point and sets the last-jump flag.
                if (this.bGoingForFinale)
                {
                    Vector2 v2EndPos = new Vector2(129, 5143);
                    v2JumpOrigin = this.xOwner.xTransform.v2Pos;
                    float fDis = Vector2.Distance(v2EndPos, v2JumpOrigin);

                    if (fDis > 150)
                    {
                        v2JumpTarget = Utility.Normalize(v2EndPos - v2JumpOrigin) * 150 + v2JumpOrigin;
                        v2JumpTarget_ClientPrediction = v2JumpTarget;
                    }
                    else
                    {
                        v2JumpTarget = v2EndPos;
                        v2JumpTarget_ClientPrediction = v2JumpTarget;
                        this.bGoingForFinale_LastJump = true;
                    }

                    return;
                }

                // Only the non-client side changes target: when none is set or when a change is
                // allowed. Clients keep the one the server sent.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if(this.xPlayerLockedOnto == null || bAllowChange)
                    {
                        this.xPlayerLockedOnto = Program.game._Enemy_GetClosestTarget(this, false, 10000, false);
                    }
                }

                this.v2JumpOrigin = this.xOwner.xTransform.v2Pos;

                if (this.xPlayerLockedOnto != null)
                {
                    // The server uses the believed position at once. A client stores it only as a
                    // prediction and zeroes the real target until instruction 5 arrives.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        v2JumpTarget = this.xPlayerLockedOnto.GetBelievedPosition(1 - 0.6f); //Use the client-simulated believed position or the target
                    }
                    else
                    {
                        v2JumpTarget_ClientPrediction = this.xPlayerLockedOnto.GetBelievedPosition(1 - 0.6f);
                        v2JumpTarget = Vector2.Zero;
                    }

                    // Only on difficulty 3, and only for players, does the target lead by 28 times
                    // the player's movement, as long as that point is inside the home rectangle.
                    bool bCahnce = CAS.DifficultySetting == 3;

                    if (bCahnce && this.xPlayerLockedOnto is PlayerEntity)
                    {
                        PlayerEntity xLock = this.xPlayerLockedOnto as PlayerEntity;

                        Vector2 v2MovingDirection = Vector2.Zero;
                        v2MovingDirection = xLock.v2MovingDirectionSpeed;

                        if (v2MovingDirection != Vector2.Zero)
                        {
                            Vector2 v2Forcast = v2JumpTarget + v2MovingDirection * 4 * 7;

                            if (recHomeRectangle.Contains(Utility.Vector2ToPoint(v2Forcast)))
                            {
                                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                {
                                    v2JumpTarget = v2Forcast;
                                }
                                else
                                {
                                    v2JumpTarget_ClientPrediction = v2Forcast;
                                    v2JumpTarget = Vector2.Zero;
                                }
                            }
                        }

                    }
                }
                else
                {
                    // With no target, the chain ends and the boss jumps in place.
                    this.iJumpChainsLeft = 0;
                    v2JumpTarget = v2JumpOrigin = this.xOwner.xTransform.v2Pos;
                }

                float fMaxJumpDis = 150;

                // Clamp to 150 units. For example, origin (0,0) and target (300,400) give
                // (90,120).
                if (Vector2.Distance(this.v2JumpOrigin, this.v2JumpTarget) > fMaxJumpDis)
                {
                    this.v2JumpTarget = this.v2JumpOrigin + Utility.Normalize(this.v2JumpTarget - this.v2JumpOrigin) * fMaxJumpDis;
                }
            }

            public override void OnClientUpdate()
            {
                this.OnUpdate();

                // The bInCatchUpUpdate guard stops the extra OnUpdate from nesting. Each client update runs one
                // extra step until iClientDelayToCover reaches 0, so the client catches up with
                // the server's lead.
                if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
                {
                    bInCatchUpUpdate = true;
                    // The render component is stepped as well, so the animation advances along
                    // with the extra logic step.
                    xOwner.xRenderComponent.Update();
                    OnUpdate();
                    iClientDelayToCover--;
                    bInCatchUpUpdate = false;
                }
            }

            /// <summary>
            /// Runs one frame of the boss. Sleeping spawns effects, inactive or dying bosses stop
            /// early, a pending jump hitbox is timed out, a "Wait" sub-action holds while the
            /// counter is negative, and then the current action's frame logic runs.
            /// </summary>
            public override void OnUpdate()
            {
                // While asleep, an effect appears above the body every 45 frames.
                if (this.enCurrentAction == Action.Sleeping)
                {
                    this.iCounter++;

                    if (this.iCounter % 45 == 0)
                    {
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos + new Vector2(-12 + CAS.RandomInVisual.Next(37), -40 + CAS.RandomInVisual.Next(9)), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_BranDiZ)).xRenderComponent.fVirtualHeight = 200 ;
                    }
                }

                // Nothing below runs until the boss is woken or while it is stopped at the end of
                // the fight.
                if (!bActive)
                {
                    return;
                }

                iCounter++;

                // A dying boss only counts frames.
                if (bGonnaDie)
                {
                    return;
                }

                // Counts down the landing hitbox's lifetime (2 or 4 frames) and unregisters it
                // when the count reaches zero.
                if (iUnregisterJumpAttackIn > 0)
                {
                    --iUnregisterJumpAttackIn;

                    if (iUnregisterJumpAttackIn == 0)
                    {
                        if (xJumpAttackPhase != null)
                        {
                            xJumpAttackPhase.UnregisterCurrent();
                        }
                    }
                }

                // A "Wait" sub-action holds back all action logic while the counter is negative,
                // then clears itself.
                if(sSubAction == "Wait")
                {
                    if(iCounter < 0)
                    {
                        return;
                    }

                    sSubAction = "";
                }

                switch (enCurrentAction)
                {
                    case Action.WakeUp:
                        {
                            // At frame 30 the music starts to fade. On a server a temporary
                            // connect guard named "bossphase" is also added; frame 300 of the
                            // ultimate spew removes it.
                            if (iCounter == 30)
                            {
                                Program.game.xSoundSystem.iMixTrackFadeDirection = -1;

                                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                                {
                                    Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("bossphase");
                                }
                            }

                            // At frame 68 the battle begins and the game-over tips are replaced.
                            if (iCounter == 68)
                            {
                                ((Boss)this.xOwner).EnterBattle();
                                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
                                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBMimic_EatingAttack01");
                                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBMimic_EatingAttack02");
                                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBMimic_EatingAttack03");
                            }
                            else if (iCounter == 76 && CAS.GameMode == StateMaster.GameModes.Story)
                            {
                                Program.GetTheGame().xRenderMaster.xBossPresentation = new BossNameAppears(EnemyCodex.EnemyTypes.TimeTemple_MimicStage2, false);
                            }
                            else if (iCounter == 120)
                            {
                                // At frame 120 the non-client side starts the first shower, while
                                // clients wait for instruction 3. Every side drops the wake-up
                                // immunities.
                                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                {
                                    PrepareGoldenShower();
                                }


                                this.xOwner.xBaseStats.bDamageIneffective = false;
                                this.xOwner.xBaseStats.bFreezeImmunity = false;

                                this.xOwner.bDefeated = false;
                            }
                        }
                        break;
                    case Action.JumpInAir:
                        {
                            // The air phase spans 28 frames of iCounter, which event 4 resets.
                            int iTotalJump = 28;
                            int iRenderFrame = this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

                            // Rendered frames 9 to 14 lift the sprite by 5, 8, 10, 7, 4 and then 0
                            // pixels, a small hop on top of the ground movement.
                            if (iRenderFrame == 9)
                            {
                                xOwner.xRenderComponent.v2OffsetRenderPos.Y = -5;
                            }
                            else if (iRenderFrame == 10)
                            {
                                xOwner.xRenderComponent.v2OffsetRenderPos.Y = -8;
                            }
                            else if (iRenderFrame == 11)
                            {
                                xOwner.xRenderComponent.v2OffsetRenderPos.Y = -10;
                            }
                            else if (iRenderFrame == 12)
                            {
                                xOwner.xRenderComponent.v2OffsetRenderPos.Y = -7;
                            }
                            else if (iRenderFrame == 13)
                            {
                                xOwner.xRenderComponent.v2OffsetRenderPos.Y = -4;
                            }
                            else if (iRenderFrame == 14)
                            {
                                xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                            }

                            // Progress through the hop. At counter 14 it is 0.5, halfway.
                            float fDiv = iCounter / (float)iTotalJump;
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || v2JumpTarget_ClientPrediction == Vector2.Zero)
                            {
                                this.xOwner.xTransform.v2Pos = Vector2.Lerp(this.v2JumpOrigin, this.v2JumpTarget, fDiv);
                            }
                            else if(v2JumpTarget != Vector2.Zero)
                            {
                                // With both a prediction and a server target, each path is
                                // followed to fDiv and then blended by fDiv. The client starts on
                                // its own guess and ends on the server's target. For example, at
                                // 0.5 it sits halfway between the two halfway points.
                                this.xOwner.xTransform.v2Pos = Vector2.Lerp(Vector2.Lerp(v2JumpOrigin, v2JumpTarget_ClientPrediction, fDiv), Vector2.Lerp(this.v2JumpOrigin, this.v2JumpTarget, fDiv), fDiv);
                            }
                            else
                            {
                                // No server target yet, so the client follows its prediction
                                // alone.
                                this.xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2JumpTarget_ClientPrediction, fDiv);
                            }
                        }
                        break;
                    case Action.CoinTrailEatJump:
                        {
                            // A second increment, so iCounter counts two per frame during
                            // coin-eating jumps.
                            this.iCounter++;
                            // The drift is applied only during rendered frames 1 to 5.
                            if (this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 1 && this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame < 6)
                            {
                                this.xOwner.xTransform.v2Pos += this.v2RandMoveDir;
                            }


                            // Coin items within 15 units are swallowed. IDs are gathered first and
                            // destroyed after the loop, so the dictionary is not changed while it
                            // is being read.
                            List<ushort> liToDestroy = new List<ushort>();

                            // Story mode reads the shared item list, and other modes read the
                            // local one.
                            if (CAS.GameMode == StateMaster.GameModes.Story)
                            {
                                foreach (var item in Program.game.dixItemList.Values)
                                {
                                    if (item.enInstanceType == Item.ItemInstanceType.Coin) //Find items that are closeby, in a wider range to actual loot range)
                                    {
                                        if (Vector2.Distance(item.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) < 15)  //We grab the coin here, in server dynamically and client
                                        {
                                            liToDestroy.Add(item.iID);
                                        }
                                    }
                                }

                                foreach (var item in liToDestroy)
                                {
                                    Program.game._EntityMaster_DestroyLoot(item);
                                }
                            }
                            else
                            {
                                foreach (var item in Program.game.dixLocalItemList.Values)
                                {
                                    if (item.enInstanceType == Item.ItemInstanceType.Coin) //Find items that are closeby, in a wider range to actual loot range)
                                    {
                                        if (Vector2.Distance(item.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) < 15)  //We grab the coin here, in server dynamically and client
                                        {
                                            liToDestroy.Add(item.iID);
                                        }
                                    }
                                }

                                foreach (var item in liToDestroy)
                                {
                                    Program.game._EntityMaster_DestroyLoot(item);
                                }
                            }

                        }
                        break;
                    case Action.GoingForFinale_UltimateBombSpew:
                        {
                            // The boss cannot be targeted during the ultimate spew.
                            xOwner.xBaseStats.bUntargetable = true;
                            // Spew particles appear on two frames out of every three.
                            if(this.iCounter % 3 <= 1)
                            {
                                Vector2 v2Pos = this.xOwner.xTransform.v2Pos - new Vector2(15, 26) + new Vector2(CAS.RandomInVisual.Next(47), CAS.RandomInVisual.Next(6));
                                SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_SpewParticleABig;

                                if (CAS.RandomInVisual.Next(2) == 1)
                                {
                                    enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_SpewParticleASmall;
                                }

                                int iDur = 16 * (1 + CAS.RandomInVisual.Next(2));

                                _Effect_MovingAnimated xParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, enEffect, Utility.Normalize(v2Pos - this.xOwner.xTransform.v2Pos) * (1 + (float)CAS.RandomInVisual.NextDouble() * 2), iDur, 0, 0.96f));
                                xParticle.xRenderComponent.fVirtualHeight = 300;
                            }

                            // The bomb rate rises in phases: 3 bombs every 15 frames before 60,
                            // every 10 before 120 (when the HP bar is also forced closed), and
                            // every 5 before 320.
                            if (this.iCounter < 60)
                            {
                                if (iCounter % 15 == 0)
                                {
                                    SpitBombs(3);
                                }
                            }
                            else if (this.iCounter < 120)
                            {
                                ((MiniBossHPRenderComponent)((Boss)this.xOwner).xHPRenderComponent).bForceClose = true;

                                if (iCounter % 10 == 0)
                                {
                                    SpitBombs(3);
                                }
                            }
                            else if (this.iCounter < 320)
                            {
                                if (iCounter % 5 == 0)
                                {
                                    SpitBombs(3);
                                }
                            }

                            // At frame 250 the boss is marked defeated and the bagman at key 1
                            // gets instruction 2.
                            if (this.iCounter == 250) //Trigger lying down effect
                            {
                                xOwner.bDefeated = true;
                                Program.game.xEntityMaster.dbyxBagmen[1].OnInstruction(2);
                            }

                            // From 250 to 290 an explosion sound plays on every multiple of 7
                            // (252, 259, ... 287).
                            if (this.iCounter >= 250 && iCounter <= 290 && iCounter % 7 == 0) //Play explosion sounds
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("BombAxploda");
                            }

                            // At frame 300 the fight ends. The server removes the guard added at
                            // wake-up, the boss goes inactive so OnUpdate stops here, and the loop
                            // cue is stopped.
                            if (this.iCounter == 300) //end
                            {
                                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                                {
                                    Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("bossphase");
                                }

                                this.bActive = false;

                                if (cueSpewLoop != null)
                                {
                                    this.cueSpewLoop.Stop();
                                    this.cueSpewLoop = null;
                                }
                            }

                        }
                        break;
                    case Action.GoldenShowerSpew:
                        {
                            if (this.iCounter % 3 <= 1)
                            {
                                Vector2 v2Pos = this.xOwner.xTransform.v2Pos - new Vector2(18, 26) + new Vector2(CAS.RandomInVisual.Next(47), CAS.RandomInVisual.Next(6));
                                SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_SpewParticleABig;

                                if (CAS.RandomInVisual.Next(2) == 1)
                                {
                                    enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_SpewParticleASmall;
                                }

                                int iDur = 16 * (1 + CAS.RandomInVisual.Next(2));

                                _Effect_MovingAnimated xParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, enEffect, Utility.Normalize(v2Pos - this.xOwner.xTransform.v2Pos) * (1 + (float)CAS.RandomInVisual.NextDouble() * 2), iDur, 0, 0.96f));

                                xParticle.xRenderComponent.fVirtualHeight = 300;
                            }

                            // Every 5 frames the boss spits up to two small coins and one main
                            // coin. The shower ends when no main-coin indexes are left.
                            if (this.iCounter % 5 == 0)
                            {
                                //Spit out a mini coin

                                for (int jAlso = 0; jAlso < 2; ++jAlso)
                                {
                                    // Stops once every small-coin position has been used.
                                    if (this.liMiniCoinIndexesLeft.Count <= 0)
                                    {
                                        break;
                                    }

                                    // Launch speed scales with distance over 41.25. For example, a
                                    // target 82.5 units away is launched at 2 units per frame.
                                    float fMiniCoinVelocity = 41.25f;

                                    // Positions are taken in random order from the remaining ones,
                                    // using the seeded generator.
                                    int iSpawnIndex = liMiniCoinIndexesLeft[randGoldenShower.Next(liMiniCoinIndexesLeft.Count)];
                                    Vector2 v2CoinDest = lv2MiniCoinPositionesLeftToSpawn[iSpawnIndex];
                                    Vector2 v2Dife = Utility.Normalize(v2CoinDest - this.xOwner.xTransform.v2Pos);
                                    Vector2 v2Origin = this.xOwner.xTransform.v2Pos + new Vector2(0, -26) + v2Dife * new Vector2(8, 4);
                                    v2Dife = Utility.Normalize(v2CoinDest - v2Origin);
                                    float fDis = Vector2.Distance(v2CoinDest, v2Origin);

                                    Item xNew = null;
                                    // In Story mode, two times in three the coin is a big silver
                                    // coin and otherwise a small gold one. Other modes always use
                                    // small silver.
                                    if (CAS.GameMode == StateMaster.GameModes.Story)
                                    {
                                        if (randGoldenShower.Next(3) >= 1)
                                        {
                                            xNew = Program.game._EntityMaster_AddItem(this.iMiniCoinSpewItemStartID++, ItemCodex.ItemTypes._Coin_BigSilver, v2Origin, 0, 1, v2Dife * fDis / fMiniCoinVelocity);
                                        }
                                        else
                                        {
                                            xNew = Program.game._EntityMaster_AddItem(this.iMiniCoinSpewItemStartID++, ItemCodex.ItemTypes._Coin_SmallGold, v2Origin, 0, 1, v2Dife * fDis / fMiniCoinVelocity);
                                        }
                                    }
                                    else
                                    {
                                        xNew = Program.game._EntityMaster_AddItem(this.iMiniCoinSpewItemStartID++, ItemCodex.ItemTypes._Coin_SmallSilver, v2Origin, 0, 1, v2Dife * fDis / fMiniCoinVelocity);
                                    }

                                    xNew.bMakeCoinSound = true;
                                    // Pickup is blocked for 78 frames and movement collision is
                                    // off, so the coin flies freely to its spot.
                                    xNew.iDenyPickup = 78;

                                    xNew.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);

                                    liMiniCoinIndexesLeft.Remove(iSpawnIndex);
                                }


                                // A random index is always drawn, even when it is overridden
                                // below, so the seeded sequence stays the same on every side.
                                int iReg = liIndexesLeft[randGoldenShower.Next(liIndexesLeft.Count)];

                                // The first three main coins go to path indexes 0, 1 and 2 in
                                // order, so the start of the path always exists before the boss
                                // begins eating.
                                if (lxCoinTrail.Count <= 2)
                                {
                                    iReg = lxCoinTrail.Count;
                                }

                                Vector2 v2Coin = lv2CoinPositionsLeftToSpawn[iReg];
                                liIndexesLeft.Remove(iReg);

                                Vector2 v2Dif = Utility.Normalize(v2Coin - this.xOwner.xTransform.v2Pos);
                                Vector2 v2StartPos = this.xOwner.xTransform.v2Pos + new Vector2(0, -26) + v2Dif * new Vector2(8, 4);

                                _EnemySpells_MimicCoin xDummy = (_EnemySpells_MimicCoin)Program.game._EntityMaster_AddSpellInstance(iSpawnedSpellIDStart++, SpellCodex.SpellTypes._EnemySpell_MimicCoin, this.xOwner, v2StartPos, false);

                                lxCoinTrail.Add(xDummy);
                                xDummy.v2SpawnPos = v2StartPos;
                                xDummy.v2TargetPos = v2Coin;
                                xDummy.xMimic = this;
                                xDummy.iState = 1;
                                xDummy.fMaxHeight = 70 + CAS.RandomInVisual.Next(40);
                                xDummy.iSpawnIndex = iReg;
                                // Coin 0 always takes 50 frames. Later coins take 50 to 89.
                                xDummy.iTravelTime = 50 + (iReg > 0 ? randGoldenShower.Next(40) : 0);
                                xDummy.xRenderComponent.fVirtualHeight = 100;
                                xDummy.xShadow.fAlpha = 1;
                                xDummy.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK / 2;
                                xDummy.xAttackPhasePlayer.xStats.fKnockBack = 20;
                                xDummy.xAttackPhasePlayer.xStats.bIgnoreShield = true;

                                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xDummy.xRenderComponent, 30, 0.8f, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1f), false);

                                // Builds a pool with one entry per remaining coin of each allowed
                                // type, so a type's chance is its share of what remains. For
                                // example, 1 shockwave and 5 regular give a 1 in 6 shockwave
                                // chance.
                                List<_EnemySpells_MimicCoin.CoinType> lenNeedFillings = new List<_EnemySpells_MimicCoin.CoinType>();

                                int iAmountOfShockwaves = deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Shockwave];
                                int iAmountOfRegular = deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Regular];
                                int iAmountOfFire = deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.OLD_Shitfire];
                                int iAmountOfTimeSlows = deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.TimeSlow];
                                int iAmountOfBombs = deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Bombs];
                                int iAmountOfFire2 = deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.FireV2];

                                // Below level 2 FireV2 coins are left out, and below level 3 Bombs
                                // coins.
                                if (iGoldenShowerLevel < 2)
                                {
                                    iAmountOfFire2 = 0;
                                }

                                if (iGoldenShowerLevel < 3)
                                {
                                    iAmountOfBombs = 0;
                                }

                                // No time slow within 3 path positions of an earlier one. The test
                                // is strict at ±4.
                                int iForbiddenRange = 4;
                                for (int i = 0; i < liTimeSlowIndexes.Count; ++i)
                                {
                                    if (liTimeSlowIndexes[i] > iReg - iForbiddenRange && liTimeSlowIndexes[i] < iReg + iForbiddenRange)
                                    {
                                        iAmountOfTimeSlows = 0;
                                        break;
                                    }
                                }

                                for (int i = 0; i < iAmountOfShockwaves; ++i)
                                {
                                    lenNeedFillings.Add(_EnemySpells_MimicCoin.CoinType.Shockwave);
                                }

                                for (int i = 0; i < iAmountOfRegular; ++i)
                                {
                                    lenNeedFillings.Add(_EnemySpells_MimicCoin.CoinType.Regular);
                                }

                                for (int i = 0; i < iAmountOfTimeSlows; ++i)
                                {
                                    lenNeedFillings.Add(_EnemySpells_MimicCoin.CoinType.TimeSlow);
                                }

                                for (int i = 0; i < iAmountOfBombs; ++i)
                                {
                                    lenNeedFillings.Add(_EnemySpells_MimicCoin.CoinType.Bombs);
                                }

                                for (int i = 0; i < iAmountOfFire; ++i)
                                {
                                    lenNeedFillings.Add(_EnemySpells_MimicCoin.CoinType.OLD_Shitfire);
                                }

                                for (int i = 0; i < iAmountOfFire2; ++i)
                                {
                                    lenNeedFillings.Add(_EnemySpells_MimicCoin.CoinType.FireV2);
                                }


                                // At level 3 the second-to-last position is always a bomb coin
                                // whenever the bomb setting is above 0.
                                if (iGoldenShowerLevel > 2)
                                {
                                    if (SpellVariable.GetInt(SpellVariable.Handle.Enemy_MimicCoinChance_BOMBS) > 0 && iReg == lv2CoinPositionsLeftToSpawn.Count - 2)
                                    {
                                        lenNeedFillings.Clear();
                                        lenNeedFillings.Add(_EnemySpells_MimicCoin.CoinType.Bombs);
                                    }
                                }


                                // The last position is always a shockwave coin.
                                if (iReg == lv2CoinPositionsLeftToSpawn.Count - 1)
                                {
                                    lenNeedFillings.Clear();
                                    lenNeedFillings.Add(_EnemySpells_MimicCoin.CoinType.Shockwave);
                                }

                                // An empty pool falls back to Regular.
                                if (lenNeedFillings.Count == 0)
                                {
                                    lenNeedFillings.Add(_EnemySpells_MimicCoin.CoinType.Regular);
                                }

                                // The type is picked with the seeded generator and its remaining
                                // count is lowered. Shockwave and time slow picks also record
                                // their path index.
                                int iIndexTaken = randGoldenShower.Next(lenNeedFillings.Count);
                                _EnemySpells_MimicCoin.CoinType enCoinType = lenNeedFillings[iIndexTaken];
                                xDummy.enCoinType = enCoinType;


                                // Each type uses its own coin animation (shockwave 41, bombs 31,
                                // both fire types 11, time slow 21, regular 1).
                                if (enCoinType == _EnemySpells_MimicCoin.CoinType.Shockwave)
                                {
                                    xDummy.xRenderComponent.SwitchAnimation(41);
                                    deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Shockwave] = deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Shockwave] - 1;


                                    liShockwaveIndexes.Add(iReg);
                                }
                                else if (enCoinType == _EnemySpells_MimicCoin.CoinType.Bombs)
                                {
                                    xDummy.xRenderComponent.SwitchAnimation(31);
                                    deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Bombs] = deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Bombs] - 1;
                                }
                                else if (enCoinType == _EnemySpells_MimicCoin.CoinType.OLD_Shitfire)
                                {
                                    xDummy.xRenderComponent.SwitchAnimation(11);
                                    deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.OLD_Shitfire] = deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.OLD_Shitfire] - 1;
                                }
                                else if (enCoinType == _EnemySpells_MimicCoin.CoinType.FireV2)
                                {
                                    xDummy.xRenderComponent.SwitchAnimation(11);
                                    deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.FireV2] = deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.FireV2] - 1;
                                }
                                else if (enCoinType == _EnemySpells_MimicCoin.CoinType.TimeSlow)
                                {
                                    xDummy.xRenderComponent.SwitchAnimation(21);
                                    deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.TimeSlow] = deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.TimeSlow] - 1;

                                    liTimeSlowIndexes.Add(iReg);
                                }
                                else
                                {
                                    deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Regular] = deniCoinsOfTypeLeft[_EnemySpells_MimicCoin.CoinType.Regular] - 1;
                                    xDummy.xRenderComponent.SwitchAnimation(1);
                                }

                                // After the last main coin the spew ends: animation 32,
                                // GoldenShowerEnd, the trail sorted into path order, a fresh
                                // counter and the loop sound stopped. Event 7 then starts the
                                // eating.
                                if (liIndexesLeft.Count == 0)
                                {
                                    this.xOwner.xRenderComponent.SwitchAnimation(32);
                                    this.enCurrentAction = Action.GoldenShowerEnd;

                                    SortSpawnedCoins();

                                    this.iCounter = 0;

                                    if (cueSpewLoop != null)
                                    {
                                        this.cueSpewLoop.Stop();
                                        this.cueSpewLoop = null;
                                    }
                                }
                            }

                        }
                        break;

                }
            }
        }
    }
