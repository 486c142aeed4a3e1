/*
 * Except on network clients, Update spawns lane-aligned ice winds on a tick-counter cooldown. It
 * uses three horizontal lanes from the right edge, five vertical lanes from the top, or, in the
 * mixed mode, three right lanes plus four top lanes. Each spawn picks a random lane not held by a
 * tracked wind and may force-destroy a neighbouring wind to reopen a lane. It then records the new
 * wind's lane in dxiPersistentWindSlots. The end of Update drops flagged winds from both
 * collections, freeing their lanes, and OnInstruction pauses or resumes spawning. Cooldowns,
 * durations and damage scale with CAS.DifficultySetting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    // Changes and functionality:
    // This bagman can be set to spawn winds from multiple directions
    //   It really only makes sense to use one direction per bagman instance though.
    public class SpawnWindsinRoguelikBagman : Bagman
    {
        /// <summary>
        /// Ticks since spawning began. Spawns fall where iCounter modulo the cooldown is 1, or half
        /// the cooldown for the mixed mode's top lanes, so the first wind comes on the first
        /// counted tick.
        /// </summary>
        public int iCounter;
        public Direction enDirection;

        /// <summary>
        /// Ticks skipped before the first spawn; counted down once and not restored when
        /// instruction 0 resumes.
        /// </summary>
        public int iWaitBeforeStart = 100;

        public int iWindSpawnDelay = 300;
        public int iMaxConcurrentWinds = 3;

        /// <summary>
        /// Cleared by instruction 1 so Update does nothing until instruction 0.
        /// </summary>
        public bool bActive = true;
        public int iDelay = 120;    // How long it takes for the ice wind attack to start after it has spawned and locked onto the position

        /// <summary>
        /// Winds this object spawned, scanned at the end of each Update for destruction flags.
        /// </summary>
        private List<_EnemySpells_WinterElderIceWind> lxActiveWinds = new List<_EnemySpells_WinterElderIceWind>();
        // Keep track of each wind's position, we need to make sure that all 3 or 5 lanes are kept used
        private Dictionary<_EnemySpells_WinterElderIceWind, int> dxiPersistentWindSlots = new Dictionary<_EnemySpells_WinterElderIceWind, int>();

        public SpawnWindsinRoguelikBagman(Direction enDirection)
        {
            this.enDirection = enDirection;
        }

        public override void Update()
        {
            // Clients never spawn winds; only a server or a local game runs this logic.
            if (!bActive || CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            if (iWaitBeforeStart > 0) {
                iWaitBeforeStart--;
                return;
            }
            iCounter++;

            Rectangle recRoomBounds = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds;

            // The flag is raised only around this update's spawn code; the early returns above
            // come before it, so they leave it untouched.
            SpellCodex.CreateSpellsThroughCutscenes = true;


            // Right-edge mode: three horizontal lanes across the room height, with winds blowing
            // left from X 650.
            if (enDirection == Direction.FromRight)
            {
                // The lane list is rebuilt every tick but only narrowed and used on a spawn tick.
                List<int> lenPickedSlots = new List<int> { 0, 1, 2 };

                // Cooldown shrinks and duration grows with difficulty, e.g. difficulty 2 spawns a
                // wind every 400 ticks (iCounter 1, 401, 801, …) lasting 230 ticks.
                int iMaxCooldown = 600 - CAS.DifficultySetting * 100;
                int iMaxDuration = 130 + CAS.DifficultySetting * 50;
                if (iCounter % iMaxCooldown == 1)
                {
                    // Lane height is an integer division before conversion to float, e.g. a room
                    // height of 190 gives lanes of 63.
                    float fLaneWidth = recRoomBounds.Height / 3;
                    Vector2 v2Direction = Utility.Normalize(new Vector2(-1, 0));

                    int iChosenSlot = -1;

                    // Slots held by tracked winds are removed, so the new wind always goes to a
                    // lane with no tracked wind.
                    foreach (int i in dxiPersistentWindSlots.Values)
                        lenPickedSlots.Remove(i);

                    // The lane is drawn uniformly from those left, using CAS.RandomInLogic, e.g.
                    // with slot 1 held the choice is between 0 and 2.
                    iChosenSlot = lenPickedSlots[CAS.RandomInLogic.Next(lenPickedSlots.Count)];

                    // Lane centre is Top plus half a lane plus slot times lane height, e.g. Top
                    // 120 and lane 63 put slot 1 at 120 + 31.5 + 63 = 214.5.
                    Vector2 v2Pos = new Vector2(650, recRoomBounds.Top + fLaneWidth / 2 + fLaneWidth * iChosenSlot);
                    // Edge lanes shift 10 outward and widen by 20, so the wind's inner edge stays
                    // on the lane boundary while its outer edge reaches 20 further out.
                    if (iChosenSlot == 0)
                    {
                        v2Pos += new Vector2(0, -10);
                        fLaneWidth += 20;
                        // If the middle lane is held, the wind recorded in slot 1 is
                        // force-destroyed so the middle lane does not stay blocked beside the new
                        // edge wind.
                        if (lenPickedSlots.Contains(1) == false)
                        {
                            foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
                            {
                                if (kvp.Value == 1)
                                    kvp.Key.ForceDestroy();
                            }
                        }
                    }
                    else if (iChosenSlot == 1)
                    {
                        // A middle-lane spawn destroys only when both edges are held; a coin flip
                        // from CAS.RandomInLogic picks which edge wind is force-destroyed, so all
                        // three lanes are not blocked at once.
                        if (lenPickedSlots.Contains(0) == false && lenPickedSlots.Contains(2) == false)
                        {
                            int iDestroyInstead = CAS.RandomInLogic.Next(2) == 0 ? 0 : 2;
                            foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
                            {
                                if (kvp.Value == iDestroyInstead)
                                    kvp.Key.ForceDestroy();
                            }
                        }
                    }
                    else if (iChosenSlot == 2)
                    {
                        // Same as slot 0 but shifted the other way, so the extra width spreads
                        // past the far edge.
                        v2Pos += new Vector2(0, 10);
                        fLaneWidth += 20;
                        if (lenPickedSlots.Contains(1) == false)
                        {
                            foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
                            {
                                if (kvp.Value == 1)
                                    kvp.Key.ForceDestroy();
                            }
                        }
                    }

                    // Winds hit only the Players layer, do not trigger player invincibility and
                    // use flat armour penetration; damage is 14 plus 8 per difficulty step, e.g.
                    // 38 at difficulty 3.
                    _EnemySpells_WinterElderIceWind xWind = (_EnemySpells_WinterElderIceWind)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_WinterElderBossIceWind, new EntityShell(), v2Pos, true, v2Pos.X, v2Pos.Y, v2Direction.X, v2Direction.Y, fLaneWidth, iDelay, iMaxDuration);
                    xWind.iDuration = iMaxDuration;
                    xWind.v2OriginPoint = v2Pos;
                    xWind.iStartup = iDelay;
                    xWind.fWidth = fLaneWidth;
                    xWind.v2Direction = v2Direction;
                    xWind.xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                    xWind.xAttackPhase.xStats.bDontTriggerPlayerInvincibility = true;
                    xWind.xAttackPhase.xStats.bFlatArmorPenetration = true;
                    xWind.xAttackPhase.xStats.iBreakingPower = -1;
                    xWind.xAttackPhase.xStats.iBaseDamage = 14+CAS.DifficultySetting*8;
                    xWind.xAttackPhase.xStats.v2AttackDirectionOverride = v2Direction;
                    lxActiveWinds.Add(xWind);

                    // Recording the lane here keeps later spawns out of it until the cleanup loop
                    // removes this entry.
                    dxiPersistentWindSlots[xWind] = iChosenSlot;
                }
            }
            else
                if (enDirection == Direction.FromTop)
                {
                    // Top mode: five vertical lanes across the room width; e.g. difficulty 1
                    // spawns a wind every 370 ticks lasting 200 ticks.
                    int iMaxCooldown = 450 - CAS.DifficultySetting * 80;
                    int iMaxDuration = 150 + CAS.DifficultySetting * 50;
                    List<int> lenPickedSlots = new List<int> { 0, 1, 2, 3, 4 };

                    // At difficulty 1 or lower only the three middle lanes are offered, so the
                    // outer two never get a wind in this mode.
                    if (CAS.DifficultySetting <= 1) 
                        lenPickedSlots = new List<int> { 1, 2, 3 };

                    if (iCounter % iMaxCooldown == 1)
                    {
                        // Lane width is the room width divided by 5 in integers, e.g. 480 gives
                        // 96, placing slot 2 at Left + 48 + 192.
                        float fLaneWidth = recRoomBounds.Width / 5;
                        Vector2 v2Direction = Utility.Normalize(new Vector2(0, 1));

                        int iChosenSlot = -1;

                        foreach (int i in dxiPersistentWindSlots.Values)
                            lenPickedSlots.Remove(i);

                        iChosenSlot = lenPickedSlots[CAS.RandomInLogic.Next(lenPickedSlots.Count)];

                        // Winds start 10 units above the top edge at the lane centre and blow
                        // downward.
                        Vector2 v2Pos = new Vector2(recRoomBounds.Left + fLaneWidth / 2 + fLaneWidth * iChosenSlot, -10);
                        if (iChosenSlot == 0)
                        {
                            if (lenPickedSlots.Contains(1) == false)
                            {
                                foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
                                {
                                    if (kvp.Value == 1)
                                        kvp.Key.ForceDestroy();
                                }
                            }
                        }
                        else if (iChosenSlot >= 1 && iChosenSlot <= 3)
                        {
                            // An inner lane with both neighbours held force-destroys one
                            // neighbour, picked at random, so three adjacent lanes are not all
                            // blocked.
                            if (lenPickedSlots.Contains(iChosenSlot - 1) == false && lenPickedSlots.Contains(iChosenSlot + 1) == false)
                            {
                                int iDestroyInstead = CAS.RandomInLogic.Next(2) == 0 ? iChosenSlot - 1 : iChosenSlot + 1;
                                foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
                                {
                                    if (kvp.Value == iDestroyInstead)
                                        kvp.Key.ForceDestroy();
                                }
                            }
                        }
                        else if (iChosenSlot == 4)
                        {
                            // Same as slot 0 for the opposite edge, checking slot 3 instead of
                            // slot 1.
                            if (lenPickedSlots.Contains(3) == false)
                            {
                                foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
                                {
                                    if (kvp.Value == 3)
                                        kvp.Key.ForceDestroy();
                                }
                            }
                        }

                        _EnemySpells_WinterElderIceWind xWind = (_EnemySpells_WinterElderIceWind)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_WinterElderBossIceWind, new EntityShell(), v2Pos, true, v2Pos.X, v2Pos.Y, v2Direction.X, v2Direction.Y, fLaneWidth, iDelay, iMaxDuration);
                        xWind.iDuration = iMaxDuration;
                        xWind.v2OriginPoint = v2Pos;
                        xWind.iStartup = iDelay;
                        xWind.fWidth = fLaneWidth;
                        xWind.v2Direction = v2Direction;
                        xWind.xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                        xWind.xAttackPhase.xStats.bDontTriggerPlayerInvincibility = true;
                        xWind.xAttackPhase.xStats.bFlatArmorPenetration = true;
                        xWind.xAttackPhase.xStats.iBreakingPower = -1;
                        xWind.xAttackPhase.xStats.iBaseDamage = 14 + CAS.DifficultySetting * 8;
                        xWind.xAttackPhase.xStats.v2AttackDirectionOverride = v2Direction;
                        lxActiveWinds.Add(xWind);

                        dxiPersistentWindSlots[xWind] = iChosenSlot;
                    }
                }
                // Spawn Right and Top
                else if (enDirection == Direction.FromBothSides)
                {
                    // Mixed mode uses fixed timing: a right-lane wind at iCounter 1, 701, 1401, …
                    // and a top-lane wind halfway between, at 350, 1050, …, each lasting 150 ticks
                    // at any difficulty.
                    int iMaxCooldown = 700;
                    int iMaxDuration = 150;
                    // Right lanes use slot ids 0 to 2 and top lanes 4 to 7, so one dictionary
                    // holds both groups without either blocking the other's lanes.
                    List<int> lenPickedSlots = new List<int> { 0, 1, 2 };

                    // Right
                    if (iCounter % iMaxCooldown == 1)
                    {
                        float fLaneWidth = recRoomBounds.Height / 3;
                        Vector2 v2Direction = Utility.Normalize(new Vector2(-1, 0));

                        int iChosenSlot = -1;

                        // Held top-lane ids 4 to 7 are not in this list; List.Remove just returns
                        // false for them.
                        foreach (int i in dxiPersistentWindSlots.Values)
                            lenPickedSlots.Remove(i);

                        iChosenSlot = lenPickedSlots[CAS.RandomInLogic.Next(lenPickedSlots.Count)];

                        Vector2 v2Pos = new Vector2(650, recRoomBounds.Top + fLaneWidth / 2 + fLaneWidth * iChosenSlot);
                        if (iChosenSlot == 0)
                        {
                            v2Pos += new Vector2(0, -10);
                            fLaneWidth += 20;
                            if (lenPickedSlots.Contains(1) == false)
                            {
                                foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
                                {
                                    if (kvp.Value == 1)
                                        kvp.Key.ForceDestroy();
                                }
                            }
                        }
                        else if (iChosenSlot == 1)
                        {
                            if (lenPickedSlots.Contains(0) == false && lenPickedSlots.Contains(2) == false)
                            {
                                int iDestroyInstead = CAS.RandomInLogic.Next(2) == 0 ? 0 : 2;
                                foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
                                {
                                    if (kvp.Value == iDestroyInstead)
                                        kvp.Key.ForceDestroy();
                                }
                            }
                        }
                        else if (iChosenSlot == 2)
                        {
                            v2Pos += new Vector2(0, 10);
                            fLaneWidth += 20;
                            if (lenPickedSlots.Contains(1) == false)
                            {
                                foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
                                {
                                    if (kvp.Value == 1)
                                        kvp.Key.ForceDestroy();
                                }
                            }
                        }

                        // These right-lane winds keep the fixed 150-tick duration but still scale
                        // damage with difficulty.
                        _EnemySpells_WinterElderIceWind xWind = (_EnemySpells_WinterElderIceWind)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_WinterElderBossIceWind, new EntityShell(), v2Pos, true, v2Pos.X, v2Pos.Y, v2Direction.X, v2Direction.Y, fLaneWidth, iDelay, iMaxDuration);
                        xWind.iDuration = iMaxDuration;
                        xWind.v2OriginPoint = v2Pos;
                        xWind.iStartup = iDelay;
                        xWind.fWidth = fLaneWidth;
                        xWind.v2Direction = v2Direction;
                        xWind.xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                        xWind.xAttackPhase.xStats.bDontTriggerPlayerInvincibility = true;
                        xWind.xAttackPhase.xStats.bFlatArmorPenetration = true;
                        xWind.xAttackPhase.xStats.iBreakingPower = -1;
                        xWind.xAttackPhase.xStats.iBaseDamage = 14 + CAS.DifficultySetting * 8;
                        xWind.xAttackPhase.xStats.v2AttackDirectionOverride = v2Direction;
                        lxActiveWinds.Add(xWind);

                        dxiPersistentWindSlots[xWind] = iChosenSlot;
                    }

                    // Top
                    lenPickedSlots = new List<int> { 4, 5, 6, 7 };
                    if (iCounter % iMaxCooldown == iMaxCooldown / 2)
                    {
                        // Four vertical lanes; subtracting 4 from the slot id gives a 0-based
                        // column, e.g. slot 6 sits at Left + half a lane + two lanes.
                        float fLaneWidth = recRoomBounds.Width / 4;
                        Vector2 v2Direction = Utility.Normalize(new Vector2(0, 1));

                        int iChosenSlot = -1;

                        foreach (int i in dxiPersistentWindSlots.Values)
                            lenPickedSlots.Remove(i);

                        iChosenSlot = lenPickedSlots[CAS.RandomInLogic.Next(lenPickedSlots.Count)];

                        Vector2 v2Pos = new Vector2(recRoomBounds.Left + fLaneWidth / 2 + fLaneWidth * (iChosenSlot - 4), -10);
                        // Slots 4 and 7 are the outer columns and free their single neighbour when
                        // it is held; 5 and 6 free a random neighbour only when both are held.
                        if (iChosenSlot == 4)
                        {
                            if (lenPickedSlots.Contains(5) == false)
                            {
                                foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
                                {
                                    if (kvp.Value == 5)
                                        kvp.Key.ForceDestroy();
                                }
                            }
                        }
                        else if (iChosenSlot >= 5 && iChosenSlot <= 6)
                        {
                            if (lenPickedSlots.Contains(iChosenSlot - 1) == false && lenPickedSlots.Contains(iChosenSlot + 1) == false)
                            {
                                int iDestroyInstead = CAS.RandomInLogic.Next(2) == 0 ? iChosenSlot - 1 : iChosenSlot + 1;
                                foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
                                {
                                    if (kvp.Value == iDestroyInstead)
                                        kvp.Key.ForceDestroy();
                                }
                            }
                        }
                        else if (iChosenSlot == 7)
                        {
                            if (lenPickedSlots.Contains(6) == false)
                            {
                                foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
                                {
                                    if (kvp.Value == 6)
                                        kvp.Key.ForceDestroy();
                                }
                            }
                        }

                        _EnemySpells_WinterElderIceWind xWind = (_EnemySpells_WinterElderIceWind)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_WinterElderBossIceWind, new EntityShell(), v2Pos, true, v2Pos.X, v2Pos.Y, v2Direction.X, v2Direction.Y, fLaneWidth, iDelay, iMaxDuration);
                        xWind.iDuration = iMaxDuration;
                        xWind.v2OriginPoint = v2Pos;
                        xWind.iStartup = iDelay;
                        xWind.fWidth = fLaneWidth;
                        xWind.v2Direction = v2Direction;
                        xWind.xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                        xWind.xAttackPhase.xStats.bDontTriggerPlayerInvincibility = true;
                        xWind.xAttackPhase.xStats.bFlatArmorPenetration = true;
                        xWind.xAttackPhase.xStats.iBreakingPower = -1;
                        xWind.xAttackPhase.xStats.iBaseDamage = 14 + CAS.DifficultySetting * 8;
                        xWind.xAttackPhase.xStats.v2AttackDirectionOverride = v2Direction;
                        lxActiveWinds.Add(xWind);

                        dxiPersistentWindSlots[xWind] = iChosenSlot;
                    }
                }

            // Lowered once every mode has had its chance to spawn this tick.
            SpellCodex.CreateSpellsThroughCutscenes = false;

            // Pruning a wind also removes its slot entry, which is what makes its lane selectable
            // again; i-- revisits the element that shifted down.
            for (int i = 0; i < lxActiveWinds.Count; i++)
            {
                if (lxActiveWinds[i].bToBeDestroyed)
                {
                    if (dxiPersistentWindSlots.ContainsKey(lxActiveWinds[i]))
                        dxiPersistentWindSlots.Remove(lxActiveWinds[i]);
                    lxActiveWinds.RemoveAt(i--);
                }
            }
        }


        /// <summary>
        /// Instruction 0 resumes spawning. Instruction 1 stops it and force-destroys active winds.
        /// The slot dictionary is cleared along with lxActiveWinds.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Instruction ids other than 0 and 1 are ignored.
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
                dxiPersistentWindSlots.Clear();
            }
        }

        /// <summary>
        /// Spawning mode fixed at construction; only FromBothSides mixes right and top lanes in one
        /// instance.
        /// </summary>
        public enum Direction 
        {
            FromRight,
            FromTop,
            FromBothSides
        }
    }
}
