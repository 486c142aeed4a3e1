/*
 * Except on a network client, Update waits out a startup delay and then counts ticks to release a
 * row of ice winds that sweep the room. When the wave ends it destroys them, turns the direction
 * to its opposite and calls GenerateMaze. GenerateMaze clears the old thorns and lays elliptical
 * thorn rings every 70 units around a point picked by that direction, each ring with one or two
 * random gaps. lxActiveWinds and lxThorns track what was spawned so OnInstruction can tear it
 * down. A server sends instruction 2 so clients repeat the flip and rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class IceMazeChallengeBagman : Bagman
    {
        /// <summary>
        /// Not assigned in this class, so a caller must set it before GenerateMaze runs, since
        /// CreateThornCircle draws each ring's gap positions from it.
        /// </summary>
        public Random rand;
        /// <summary>
        /// Ticks since the current wave began, counted only after iWaitBeforeStart has run out;
        /// reset to 0 at each wave turnover so the next tick, with value 1, spawns that wave's
        /// first wind.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Next dynamic-environment ID to hand out; each thorn takes the current value and advances
        /// it by one.
        /// </summary>
        public ushort iDynamicIDPool;
        /// <summary>
        /// Side the current wave comes from; it picks both the maze centre in GenerateMaze and the
        /// wind layout in Update, and flips after every wave.
        /// </summary>
        public Direction enDirection;

        /// <summary>
        /// Ticks Update skips before the first wave; counted down once and never restored, so
        /// resuming with instruction 0 later starts spawning at once.
        /// </summary>
        public int iWaitBeforeStart = 100;

        /// <summary>
        /// Cleared by instruction 1 to halt Update; set again by instruction 0.
        /// </summary>
        public bool bActive = true;

        /// <summary>
        /// Winds spawned by this object, kept so a wave turnover or instruction 1 can force-destroy
        /// them; entries flagged bToBeDestroyed are pruned at the end of each Update.
        /// </summary>
        private List<_EnemySpells_WinterElderIceWind> lxActiveWinds = new List<_EnemySpells_WinterElderIceWind>();
        /// <summary>
        /// Thorns from the latest GenerateMaze, destroyed before the next maze is laid or on
        /// instruction 1.
        /// </summary>
        private List<DamagingCrateArchetype> lxThorns = new List<DamagingCrateArchetype>();

        public IceMazeChallengeBagman(Direction enDirection)
        {
            this.enDirection = enDirection;
        }

        /// <summary>
        /// Swaps to the opposite side, East with West and North with South, so consecutive waves
        /// alternate.
        /// </summary>
        private void FlipDirection()
        {
            if (enDirection == Direction.FromEast)
                enDirection = Direction.FromWest;
            else if (enDirection == Direction.FromWest)
                enDirection = Direction.FromEast;
            else if (enDirection == Direction.FromNorth)
                enDirection = Direction.FromSouth;
            else if (enDirection == Direction.FromSouth)
                enDirection = Direction.FromNorth;
        }

        public void GenerateMaze() 
        {
            // The maze centre depends on the side; all four enum values have a case, so it never
            // stays at Vector2.Zero.
            Vector2 v2CenterPos = Vector2.Zero;
            if (enDirection == Direction.FromSouth)
                v2CenterPos = new Vector2(320, 132);
            else if (enDirection == Direction.FromNorth)
                v2CenterPos = new Vector2(320, 305);
            else if (enDirection == Direction.FromWest)
                v2CenterPos = new Vector2(545, 204);
            else if (enDirection == Direction.FromEast)
                v2CenterPos = new Vector2(91, 204);

            // Old thorns are destroyed and forgotten before new ones are made, so repeated calls
            // do not stack mazes.
            foreach (DamagingCrateArchetype xCrate in lxThorns)
                xCrate.Destroy();
            lxThorns.Clear();

            // Rings grow by 70 while smaller than the farthest-corner distance. Example: centre
            // (320, 132) is about 299 from (561, 309), its farthest point, giving rings of radius
            // 70, 140, 210 and 280.
            for (float iThorningRadius = 70; iThorningRadius < DistanceToFarthestCorner(v2CenterPos); iThorningRadius += 70)
            {
                CreateThornCircle(v2CenterPos, iThorningRadius);
            }
        }


        /// <summary>
        /// Largest distance from v2Pos to four fixed points near the room corners; GenerateMaze
        /// uses it as the outer limit for its rings.
        /// </summary>
        public float DistanceToFarthestCorner(Vector2 v2Pos)
        {
            return (float)System.Math.Max(System.Math.Max(Vector2.Distance(v2Pos, new Vector2(77, 125)), Vector2.Distance(v2Pos, new Vector2(564, 125))), System.Math.Max(Vector2.Distance(v2Pos, new Vector2(80, 309)), Vector2.Distance(v2Pos, new Vector2(561, 309))));
        }

        /// <summary>
        /// Lays one ring: places points around an ellipse, keeps those inside the playable
        /// rectangle, cuts one or two runs of four consecutive points out as gaps, and spawns a
        /// thorn at each remaining point.
        /// </summary>
        private void CreateThornCircle(Vector2 v2Origin, float fRadius)
        {
            // Thorn count comes from a true circle's circumference at spacing 10, e.g. radius 70
            // gives 2π·70 ≈ 439.8 and 43 points, even though the points then lie on a flattened
            // ellipse.
            float fPerimiter = fRadius * 2 * (float)System.Math.PI;
            int iThornSpacing = 10;

            // Scales only the vertical offset, to 70%, so each ring becomes an ellipse flattened
            // vertically.
            Vector2 v2StretchRatio = new Vector2(1.0f, 0.7f);

            int iThorns = (int)(fPerimiter/iThornSpacing);
            List<Vector2> v2ThornPositionQueue = new List<Vector2>();

            for (int i = 0; i < iThorns; i++)
            {
                // Points are evenly spaced in angle, with a quarter-turn offset applied to where
                // the first point falls.
                float fAngle = (float)(2 * (float)System.Math.PI * (i / (float)iThorns)) - MathHelper.PiOver2;
                Vector2 v2AngleVector = Utility.RadiansToVector2(fAngle);

                Vector2 v2ToBeCreatedPosition = v2Origin + v2AngleVector * fRadius * v2StretchRatio;
                // Only points inside this rectangle are queued, so rings that pass the room edge
                // become arcs, and the queue stays in angle order.
                if (new Rectangle(78, 125, 481, 188).Contains(Utility.Vector2ToPoint(v2ToBeCreatedPosition)))
                {
                    v2ThornPositionQueue.Add(v2ToBeCreatedPosition);
                }
            }

            // True for the east and west centres (X 91 and 545); such rings, like those with fewer
            // than 20 queued points, get a single gap instead of two.
            bool bXWillFallOfMap = v2Origin.X < 200 || v2Origin.X > 450;

            int iPickNCount = 4;
            // Rings with seven points or fewer are dropped whole, which also keeps every rand.Next
            // bound below at least 1.
            if (v2ThornPositionQueue.Count <= iPickNCount + 3)
                v2ThornPositionQueue.Clear();
            else
                if (v2ThornPositionQueue.Count < 20 || bXWillFallOfMap)
                {
                    // The gap start lands in 3..Count−5, so the first three points and the last
                    // point always stay; removing at the same index four times takes four
                    // consecutive points. Example: 12 points gives rand.Next(5)+3, a start of 3 to
                    // 7.
                    int iCenterThorn = rand.Next(v2ThornPositionQueue.Count - (iPickNCount + 3)) + 3;
                    for (int i = iCenterThorn; i < iCenterThorn + iPickNCount; i++)
                    {
                        v2ThornPositionQueue.RemoveAt(iCenterThorn);
                    }
                }
                else
                {
                    // With 20 or more points, the first gap falls in the first half of the queue;
                    // example: 20 points gives a start of 3 to 5 and leaves 16 points.
                    int iCenterThorn = rand.Next(v2ThornPositionQueue.Count / 2 - (iPickNCount + 3)) + 3;
                    for (int i = iCenterThorn; i < iCenterThorn + iPickNCount; i++)
                    {
                        v2ThornPositionQueue.RemoveAt(iCenterThorn);
                    }

                    // The second gap is measured on the shrunken queue and offset by its half, so
                    // it lands in the second half; continuing the example, 16 points gives
                    // rand.Next(1)+3+8, removing points 11 to 14.
                    iCenterThorn = rand.Next(v2ThornPositionQueue.Count / 2 - (iPickNCount + 3)) + 3 + v2ThornPositionQueue.Count / 2;
                    for (int i = iCenterThorn; i < iCenterThorn + iPickNCount; i++)
                    {
                        v2ThornPositionQueue.RemoveAt(iCenterThorn);
                    }
                }

            for (int i = 0; i < v2ThornPositionQueue.Count; i++)
            {
                Vector2 v2Pos = v2ThornPositionQueue[i];

                // Client creation is switched off only around this one spawn call and switched
                // back on after each thorn.
                DynamicEnvironmentCodex.bClientCreationEnabled = false;
                DamagingCrateArchetype xThorn = (DamagingCrateArchetype)Program.game._EntityMaster_AddDynamicEnvironment(iDynamicIDPool++, DynamicEnvironmentCodex.ObjectTypes._EnvironmentDamagePlayer, v2Pos, 0, 1);
                // Thorns lose their combat collider group and move to the layer mask built from 1
                // and 30; their damage grows by 15 per difficulty step, e.g. 70 at difficulty 2.
                xThorn.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xThorn.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { 1, 30 }));
                xThorn.xAttackPhase.xStats.iBaseDamage = 40+CAS.DifficultySetting * 15;
                lxThorns.Add(xThorn);
                DynamicEnvironmentCodex.bClientCreationEnabled = true;
            }
        }

        public override void Update()
        {
            // Network clients never drive waves; they only react through OnInstruction.
            if (!bActive || CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            if (iWaitBeforeStart > 0)
            {
                iWaitBeforeStart--;
                return;
            }
            // Counting starts from 1 on the first active tick, which the modulo checks below rely
            // on.
            iCounter++;

            Rectangle recRoomBounds = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds;
            int iMaxDuration = 900;
            int iStartup = 120; 
            Vector2 v2Pos = Vector2.Zero;

            // East or west waves put out one wind every 60 ticks at iCounter 1, 61, …, 361 (iCount
            // 0 to 6). That makes seven vertical winds stepping 60 units from the entry side, e.g.
            // FromEast gives X 565, 505, …, 205.
            if (enDirection == Direction.FromEast || enDirection == Direction.FromWest)
            {
                int iPopCountCooldown = 60;
                float fWidth = 60;
                Vector2 v2Dir = new Vector2(0, 1);

                if (iCounter % iPopCountCooldown == 1)
                {
                    int iCount = iCounter / iPopCountCooldown;

                    if (iCount < 7)
                    {
                        if (enDirection == Direction.FromEast)
                            v2Pos = new Vector2(565 - 60 * iCount, 0);
                        else
                            v2Pos = new Vector2(76 + 60 * iCount, 0);

                        // Each wind starts at Y 0 with direction (0, 1), a 120-tick startup and
                        // 900 ticks of duration.
                        _EnemySpells_WinterElderIceWind xWind = (_EnemySpells_WinterElderIceWind)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_WinterElderBossIceWind, new EntityShell(), v2Pos, true, v2Pos.X, v2Pos.Y, v2Dir.X, v2Dir.Y, fWidth, iStartup, iMaxDuration);
                        xWind.iDuration = iMaxDuration;
                        xWind.v2OriginPoint = v2Pos;
                        xWind.iStartup = iStartup;
                        xWind.fWidth = fWidth;
                        xWind.v2Direction = v2Dir;
                        // Winds hit only the Players layer, do not trigger player invincibility,
                        // and pin the attack direction to the wind's direction; damage is 14 plus
                        // 8 per difficulty step, e.g. 30 at difficulty 2.
                        xWind.xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                        xWind.xAttackPhase.xStats.bDontTriggerPlayerInvincibility = true;
                        xWind.xAttackPhase.xStats.bFlatArmorPenetration = true;
                        xWind.xAttackPhase.xStats.iBreakingPower = -1;
                        xWind.xAttackPhase.xStats.iBaseDamage = 14+CAS.DifficultySetting * 8;
                        xWind.xAttackPhase.xStats.v2AttackDirectionOverride = v2Dir;
                        lxActiveWinds.Add(xWind);
                    }
                    // Finished the wave
                    else if (iCount == 10)
                    {
                        foreach (_EnemySpells_WinterElderIceWind xWind in lxActiveWinds)
                        {
                            xWind.ForceDestroy();
                        }
                        lxActiveWinds.Clear();

                        FlipDirection();
                        GenerateMaze();
                        iCounter = 0;

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            // Server tells each client to prepare the next bagman wave and regenerate the maze
                            SendNetworkInstruction(2, new float[] { });
                        }
                    }
                }
            }
            else
                if (enDirection == Direction.FromNorth || enDirection == Direction.FromSouth)
                {
                    // North or south waves put out five horizontal winds every 80 ticks (iCounter
                    // 1 to 321), entering at X 640 and blowing left, 32 units apart, e.g.
                    // FromSouth gives Y 317, 285, 253, 221, 189.
                    float fWidth = 32;
                    Vector2 v2Dir = new Vector2(-1, 0);

                    int iPopCountCooldown = 80;
                    if (iCounter % iPopCountCooldown == 1)
                    {
                        int iCount = iCounter / iPopCountCooldown;
                        if (iCount < 5)
                        {
                            if (enDirection == Direction.FromSouth)
                                v2Pos = new Vector2(640, 317 - 32 * iCount);
                            else
                                v2Pos = new Vector2(640, 123 + 32 * iCount);

                            _EnemySpells_WinterElderIceWind xWind = (_EnemySpells_WinterElderIceWind)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_WinterElderBossIceWind, new EntityShell(), v2Pos, true, v2Pos.X, v2Pos.Y, v2Dir.X, v2Dir.Y, fWidth, iStartup, iMaxDuration);
                            xWind.iDuration = iMaxDuration;
                            xWind.v2OriginPoint = v2Pos;
                            xWind.iStartup = iStartup;
                            xWind.fWidth = fWidth;
                            xWind.v2Direction = v2Dir;
                            xWind.xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                            xWind.xAttackPhase.xStats.bDontTriggerPlayerInvincibility = true;
                            xWind.xAttackPhase.xStats.bFlatArmorPenetration = true;
                            xWind.xAttackPhase.xStats.iBreakingPower = -1;
                            xWind.xAttackPhase.xStats.iBaseDamage = 14+CAS.DifficultySetting * 8;
                            xWind.xAttackPhase.xStats.v2AttackDirectionOverride = v2Dir;
                            lxActiveWinds.Add(xWind);
                        }
                        else
                            if (iCount == 8)
                            {
                                foreach (_EnemySpells_WinterElderIceWind xWind in lxActiveWinds)
                                {
                                    xWind.ForceDestroy();
                                }
                                lxActiveWinds.Clear();

                                FlipDirection();
                                GenerateMaze();
                                iCounter = 0;

                                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                                {
                                    // Server tells each client to prepare the next bagman wave and regenerate the maze
                                    SendNetworkInstruction(2, new float[] { });
                                }
                            }
                    }
                }


            // Winds flagged bToBeDestroyed are pruned; i-- keeps the index on the element that
            // shifted into the freed spot.
            for (int i = 0; i < lxActiveWinds.Count; i++)
            {
                if (lxActiveWinds[i].bToBeDestroyed)
                {
                    lxActiveWinds.RemoveAt(i--);
                }
            }
        }


        /// <summary>
        /// Instruction 0 resumes, 1 stops Update and destroys all winds and thorns, 2 repeats a
        /// wave turnover locally; other ids are ignored.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                bActive = true;
            }
            else if (byInstructionID == 1)
            {
                bActive = false;
                foreach (_EnemySpells_WinterElderIceWind xWind in lxActiveWinds)
                {
                    xWind.ForceDestroy();
                }
                lxActiveWinds.Clear();
                foreach (DamagingCrateArchetype xCrate in lxThorns)
                    xCrate.Destroy();
                lxThorns.Clear();
            }
            else if (byInstructionID == 2)
            {
                // On a client this mirrors the server's turnover: it flips, rebuilds using this
                // instance's own rand, and resets the counter.
                FlipDirection();
                GenerateMaze();
                iCounter = 0;
            }
        }

        /// <summary>
        /// Side a wave enters from; FlipDirection pairs each value with its opposite.
        /// </summary>
        public enum Direction 
        {
            FromEast,
            FromNorth,
            FromWest,
            FromSouth
        }
    }
}
