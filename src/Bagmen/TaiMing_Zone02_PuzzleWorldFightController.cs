using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SoG;
using Behaviours;

namespace Bagmen
{
    // This is our Bagman, instantiated by the Level as an object in its internal lxBagmen List!
    // Bagmen themselves don't draw, but are updated once per Update cycle (disabled when paused).
    // They're a good way to approximate 'events' that play out but don't tie into any particular entity.
    public class TaiMing_Zone02_PuzzleWorldFightController : Bagman
    {
        public bool bInFight;         // This is when the enemies spawn and the barriers go up.
        public int iEnemiesSpawned;   // A fight is won when this >= lenToSpawn.Count and all spawned enemies are defeated.

        public List<Enemy> lxEnemies = new List<Enemy>();

        Rectangle recFightBounds = new Rectangle(61, 120, 518, 184);  // This is where we spawn stuff
        public List<Vector2> lv2MonkeySpawnLocations = new List<Vector2>();  // Two spawning locations for monkeys.
        List<Collider> lcolFightColliders = new List<Collider>();           // These are the barriers that appear when the fight starts.
        List<SortedAnimated> lxSpears = new List<SortedAnimated>();         // Right there with the colliders, our spears.

        private int iCounter;
        private int iStatuesAwoken;
        public List<Behaviours.BasicStatueAI> lxStatues = new List<Behaviours.BasicStatueAI>(); // Collect these on bottom door, link their triggers.
        private int iSpearCounter;        // Spears and their topsy-turvy magical drop are a little elegant, so I wanted to give them time to do a little dance.

        private List<EnemyCodex.EnemyTypes> lenToSpawn = new List<EnemyCodex.EnemyTypes>();   // We pull from this list to spawn our enemies when we determine which types of enemies are ready to spawn.

        public override void OnAdd()
        {
            // Set our monkeying spawn locations and our colliders for the fight.
            lv2MonkeySpawnLocations.Add(new Vector2(65f, 120f)); // we store these temporarily on top of the exit colliders until we get cliffs in
            lv2MonkeySpawnLocations.Add(new Vector2(574f, 265));
            lcolFightColliders.Add(new BoxCollider(396, 307, 100,200));
            lcolFightColliders.Add(new BoxCollider(-100, 128, 163, 127));

            // Build our spawning sequence... Based on how many players there are.
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Statue);
            // The list length sets how long the fight lasts: 10 spawns for one player, 13 for two,
            // 17 for three and 18 for four. Both statue entries are unconditional, so lxStatues
            // must hold at least two statues before the fight starts.
            if (CAS.NumberOfPlayers > 2) lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Echo);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Monkey);
            if (CAS.NumberOfPlayers > 1) lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Monkey);
            if (CAS.NumberOfPlayers > 2) lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);

            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Statue);

            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Echo);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Monkey);
            if (CAS.NumberOfPlayers > 3) { lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Echo); }
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);

            if (CAS.NumberOfPlayers > 1) lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Monkey);
            if (CAS.NumberOfPlayers > 2) lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);

            if (CAS.NumberOfPlayers > 2) lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);
            if (CAS.NumberOfPlayers > 1) lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);

            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Monkey);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Echo);
        }

        public override void Update()
        {


            if (bInFight) 
            {
                // Spears are sliding down, so let's add one pair every six frames.
                if (iSpearCounter > 0) 
                {
                    iSpearCounter++;
                    if ((iSpearCounter % 6) == 0) 
                    {
                        // The counter starts at 1, so the first pair lands at 6 with index 0. The
                        // last pair lands at 48 with index 7, giving eight pairs. The left column
                        // runs down from y 187 to 222 at x 57, and the bottom row runs across from
                        // x 423 to 472 at y 310.
                        int iSpearPairCount = (iSpearCounter / 6) - 1;
                        lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(55 + 2, 187 + (5 * iSpearPairCount)), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered)));
                        lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(423 + 7 * iSpearPairCount, 310), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered)));
                        // Setting the counter to zero stops the fill, because the block above only
                        // runs while the counter is positive.
                        if (iSpearPairCount >= 7) iSpearCounter = 0;
                    }

                }

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    iCounter++;

                    int iMaxEnemies = 3;
                    int iNumToSpawn = lenToSpawn.Count;
                    // A new enemy can appear only on every 90th server frame, only while fewer
                    // than three are alive, and only until the list is used up. iCounter advances
                    // only off the client, so clients never spawn and get their enemies from the
                    // server.
                    if ((lxEnemies.Count < iMaxEnemies) && (iEnemiesSpawned < iNumToSpawn) && (iCounter % 90 == 0)) SpawnEnemy();

                    // Clean up defeated enemies.
                    for (int i = 0; i < lxEnemies.Count; i++) { if (lxEnemies[i].bDefeated) { lxEnemies.RemoveAt(i--); } }

                    // This is reached only after every queued type has been spawned and the last
                    // one cleared. EncounterWon clears bInFight, so it fires once.
                    if ((lxEnemies.Count == 0) && (iEnemiesSpawned >= iNumToSpawn))
                    {
                        EncounterWon();
                    }
                }
            }
        }

        public void SpawnEnemy()
        {
            // The spawn order is the list order, and iEnemiesSpawned is both the read index and
            // the progress count.
            EnemyCodex.EnemyTypes etyToSpawn = lenToSpawn[iEnemiesSpawned];
            iEnemiesSpawned++;

            if (etyToSpawn == EnemyCodex.EnemyTypes.TimeTemple_Statue)
            {
                lxStatues[iStatuesAwoken].Revive();
                // Only the second statue to wake becomes elite. The index is sent before the
                // increment, so it matches the client's lxStatues entry for instruction 2.
                if (iStatuesAwoken == 1)
                {
                    Program.game._Enemy_MakeElite(lxStatues[iStatuesAwoken].xOwner, true);
                    SendNetworkInstruction(2, iStatuesAwoken);
                }
                lxStatues[iStatuesAwoken].fAggroDistance = 1000;
                lxEnemies.Add(lxStatues[iStatuesAwoken].xOwner);
                iStatuesAwoken++;
            }
            else if (etyToSpawn == EnemyCodex.EnemyTypes.TimeTemple_Monkey)
            {
                // Choose a random location for the monkey; the direction is decided from the location's x.
                Vector2 v2Pos = lv2MonkeySpawnLocations[CAS.RandomInLogic.Next(lv2MonkeySpawnLocations.Count)];
                SpawnMonkeyHere(v2Pos, Enemy.iIDPool++);
            }
            else // Any other enemy type we don't have to jump through a couple more hoops to create, so this is much cleaner.
            {
                Enemy xe = Program.game._EntityMaster_AddEnemy(etyToSpawn, Utility.RandomizePositionInsideRectangle(recFightBounds, CAS.RandomInLogic), 1);
                xe.xBehaviour.recHomeRectangle = recFightBounds;
                lxEnemies.Add(xe);

                // The aggro distance of 1000 covers the whole arena, so every spawn heads straight
                // for the players instead of idling.
                if (etyToSpawn == EnemyCodex.EnemyTypes.TimeTemple_Moss) (xe.xBehaviour as MossClumpAI).fAggroDistance = 1000;
                else if (etyToSpawn == EnemyCodex.EnemyTypes.TimeTemple_Echo) (xe.xBehaviour as EchoOfMadnessAI).fAggroDistance = 1000;
            }
        }

        public void SpawnMonkeyHere(Vector2 v2Pos, ushort iID)
        {
            Vector2 v2Dir = new Vector2(1.0f, 0f);

            // Decide on a direction by comparing the location's x with the centre of the screen.
            if (v2Pos.X > 300f)
            {
                v2Dir.X = -3 + CAS.RandomInLogic.Next(3);
                v2Dir.Y = -CAS.RandomInLogic.Next(5);
                v2Dir = Utility.Normalize(v2Dir);
            }
            else { v2Dir.X = 1.0f; v2Dir.Y = 0f; v2Dir = Utility.Normalize(v2Dir); }

            // Pass in our iID.
            Enemy xe = Program.game._EntityMaster_AddEnemy(iID, EnemyCodex.EnemyTypes.TimeTemple_Monkey, v2Pos, 1, 0.0f, Enemy.SpawnEffectType.None, false, true, 2, v2Dir.X, v2Dir.Y);
            lxEnemies.Add(xe);
            MonkeyAI xm = (xe.xBehaviour as MonkeyAI);
            xm.recHomeRectangle = recFightBounds;
            xm.fAggroDistance = 1000f;
            xm.fExtraPickupChance = 0.35f;
        }

        public void EncounterWon()
        {
            bInFight = false;

            // Setting the flag makes later StartFight calls return early, so the fight cannot
            // restart after it is won.
            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.TimeTemple_Row02_Encounter_01_CompleteFlag, 1);

            foreach (SortedAnimated sa in lxSpears)
            {
                // Animation 2 plays the spears' retraction. They stay in lxSpears and are not
                // removed here.
                sa.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            foreach (Collider c in lcolFightColliders)
            {
                Program.game.xCollisionMaster.UnregisterCollider(c);
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Only the server broadcasts the result. A client reaches this method only through
                // instruction 1.
                SendNetworkInstruction(1); // The client will still be in their update loop before this message is received (likely), so don't try to be ahead!
            }

        }

        public void StartFight()
        {
            // This early return keeps barriers from being registered twice if the start is
            // triggered again or echoed by the server.
            if (CAS.Flags.Contains(FlagCodex.FlagID.TimeTemple_Row02_Encounter_01_CompleteFlag)) return;
            if (bInFight) return;
            bInFight = true;
            for (int i = 0; i < lcolFightColliders.Count; i++) { Program.game.xCollisionMaster.RegisterStaticCollider(lcolFightColliders[i]); }

            // Spear Fill Initialiser.
            iSpearCounter = 1;
        }

        /// <summary>
        /// Sent from the Server.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Instruction ids are 0 to start, 1 when won, and 2 to make a statue elite. For 2, the
            // statue index arrives as a float and is cast back to int.
            if (byInstructionID == 0) StartFight();
            else if (byInstructionID == 1) { EncounterWon(); }
            else if (byInstructionID == 2) 
            {
                int iID = (int)afParams[0];
                Program.game._Enemy_MakeElite(lxStatues[iID].xOwner, true);
            }

        }
    }
}
