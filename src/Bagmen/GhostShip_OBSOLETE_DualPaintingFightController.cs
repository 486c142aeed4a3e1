/*
 * Runs a wave fight in the same arena while two living paintings orbit the room, each aimed at the
 * other. OnAdd places the paintings, the fences, the barricades and the spawn list. StartFight
 * turns on bInFight and the blocking colliders. Update then runs the spawn and win logic on the
 * non-client side and moves and animates the paintings on every side from a local counter.
 * EncounterWon opens the arena and, on the server, sends instruction 1 so clients do the same;
 * instruction 0 starts the fight.
 */
namespace Bagmen
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using SoG;
    using Behaviours;
    using System.Linq;    
    public class GhostShip_OBSOLETE_DualPaintingFightController : Bagman
    {                
        /// <summary>
        /// Set by StartFight and cleared by EncounterWon. It gates both the waves and the painting
        /// motion.
        /// </summary>
        public bool bInFight;

        /// <summary>
        /// Live enemies from the spawn list, filled and pruned only on the non-client side.
        /// </summary>
        public List<Enemy> lxEnemies = new List<Enemy>();
        public int iEnemiesSpawned;
        /// <summary>
        /// Advances every update while the fight runs, on clients too. It drives both the 90-update
        /// spawn rhythm and the 600-update painting orbit.
        /// </summary>
        int iCounter;

        Rectangle recFightBounds = new Rectangle(218, 153, 175, 117);
        public List<Collider> lcolFightColliders = new List<Collider>();
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();
        List<EnemyCodex.EnemyTypes> lenToSpawn = new List<EnemyCodex.EnemyTypes>();
        /// <summary>
        /// Latches true the first time the non-client side sees no live enemies, and stays true
        /// from then on.
        /// </summary>
        public bool bReachedZero;
        /// <summary>
        /// The two paintings are created in OnAdd and moved by Update; each one's xSpewAtThis
        /// points at the other.
        /// </summary>
        public SoG.LivingPainting xLivingPaintingA;
        public SoG.LivingPainting xLivingPaintingB;

        public override void OnAdd()
        {            

            xLivingPaintingA = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GhostShip_LivingPainting, new Microsoft.Xna.Framework.Vector2(259, 131)) as SoG.LivingPainting;
            xLivingPaintingB = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GhostShip_LivingPainting, new Microsoft.Xna.Framework.Vector2(381, 134)) as SoG.LivingPainting;
            // The pairing is set up only when painting A reports state 0. Otherwise both paintings
            // keep whatever state they already have.
            if (xLivingPaintingA.iState == 0)
            {
                xLivingPaintingA.iState = 100;
                xLivingPaintingA.iCounter = 0;
                xLivingPaintingA.xSpewAtThis = xLivingPaintingB;
                xLivingPaintingB.iState = 100;
                xLivingPaintingB.iCounter = 0;
                xLivingPaintingB.xSpewAtThis = xLivingPaintingA;
            }

            recFightBounds = new Rectangle(218, 153, 175, 117);

            // Seven fence pieces along y 283, from x 295 to 337 in steps of 7.
            for (int i = 0; i < 7; i++)
            {
                this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(295 + (7 * i), 283),
                    SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence)));
            };

            // Five fence pieces at x 459, from y 179 to 199 in steps of 5.
            for (int i = 0; i < 5; i++)
            {
                this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(459, 179 + (5 * i)),
                    SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence)));
            };


            // Outline colliders for now; StartFight registers them as blocking and EncounterWon
            // unregisters them.
            BoxCollider colBarricade1 = new BoxCollider(276, 279, 98, 55);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colBarricade1);
            lcolFightColliders.Add(colBarricade1);

            BoxCollider colBarricade2 = new BoxCollider(453, 170, 80, 81);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colBarricade2);
            lcolFightColliders.Add(colBarricade2);

            // Fourteen fixed entries, plus two above 2 players and two more above 3, giving 14, 16
            // or 18 enemies in all.
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);

            if (CAS.NumberOfPlayers > 2)
                lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);

            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Wizard);
            
            if (CAS.NumberOfPlayers > 3)
                lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);

            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Wizard);
            
            if (CAS.NumberOfPlayers > 2)
                lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Wizard);

            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            
            if (CAS.NumberOfPlayers > 3)
                lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);

            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Wizard);            
        }

        public override void Update()
        {
            if (bInFight)
            {
                iCounter++;
                
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // 3 enemies at once for 1 or 2 players, and 4 for 3 or 4 players, by integer
                    // division.
                    int iMaxEnemies = 3;
                    iMaxEnemies += CAS.NumberOfPlayers / 3;
                    int iTotalEnemies = lenToSpawn.Count;

                    if (lxEnemies.Count == 0)
                        bReachedZero = true;

                    // At most one spawn every 90 updates, under the cap, while entries remain and
                    // only after bReachedZero is set.
                    if (lxEnemies.Count < iMaxEnemies && (iEnemiesSpawned < iTotalEnemies) && bReachedZero && iCounter % 90 == 0)
                    {
                        this.SpawnEnemy();
                    }

                    // RemoveAt(i--) moves the index back so the next element, now in slot i, is
                    // not skipped.
                    for (int i = 0; i < lxEnemies.Count; i++)
                    {
                        if (lxEnemies[i].bDefeated)
                        {
                            lxEnemies.RemoveAt(i--);
                            continue;
                        }
                    }

                    // Wins once every entry has been spawned and none are still alive.
                    // EncounterWon clears bInFight, so this fires once.
                    if (lxEnemies.Count == 0 && iEnemiesSpawned >= iTotalEnemies)
                    {
                        EncounterWon();
                    }
                }

                // The paintings orbit an ellipse with semi-axes 150 and 90 around (325, 251), one
                // lap every 600 updates.
                Vector2 center = new Vector2(325, 251);
                float fRadius = 150;
                Vector2 ellipseRadii = new Vector2(1f, 6f / 10f);

                int fullRotationCounter = 600;

                // Lap progress from 0 to 1. For example, iCounter 150 gives 0.25, which is an
                // angle of pi/2.
                float fRotationProcess = (float)(iCounter % fullRotationCounter) / fullRotationCounter;

                float fAngle = fRotationProcess * 2f * (float)System.Math.PI;

                Vector2 v2 = Utility.RadiansToVector2(fAngle);

                this.xLivingPaintingA.xTransform.v2Pos = center + fRadius * ellipseRadii * v2;
                // B is mirrored through the center, so the two paintings always sit on opposite
                // sides.
                this.xLivingPaintingB.xTransform.v2Pos = center - fRadius * ellipseRadii * v2;

                // Works out to 1/8, so each of the eight facing frames covers an eighth of the
                // lap, and dx centers each slice on its frame.
                float fStepSize = 7f/8f/ 7;

                float dx = -fStepSize / 2;

                for (int i = 0; i < 8; i++)
                {
                    float xPos = fRotationProcess;

                    // Progress above 0.9375 wraps back to frame 0, because frame 0's slice runs
                    // from -0.0625 to 0.0625. The early return ends Update, with nothing left
                    // after the loop.
                    if (xPos > 1 - fStepSize / 2)
                    {
                        xLivingPaintingA.xRenderComponent.SwitchAnimation(0);
                        xLivingPaintingB.xRenderComponent.SwitchAnimation(4);
                        return;
                    }

                    // Picks frame i for progress from 0.125i - 0.0625 up to 0.125i + 0.0625.
                    // Progress 0.25 is below 0.3125, so it gets frame 2, and B gets (2 + 4) % 8 =
                    // 6, facing the other way.
                    if (xPos < dx + fStepSize * (i + 1))
                    {
                        xLivingPaintingA.xRenderComponent.SwitchAnimation((byte)(i));
                        xLivingPaintingB.xRenderComponent.SwitchAnimation((byte)((i + 4) % 8));
                        break;
                    }
                }
            }
        }

        public void SpawnEnemy()
        {
            // Callers must ensure iEnemiesSpawned is still below the list length before calling.
            EnemyCodex.EnemyTypes enType = this.lenToSpawn[this.iEnemiesSpawned];
            this.iEnemiesSpawned++;

            if (enType == EnemyCodex.EnemyTypes.GhostShip_Skeleton)
            {
                SkeletonAI xAI = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_Skeleton,
                Utility.RandomizePositionInsideRectangle(recFightBounds, CAS.RandomInLogic),
                1, 0,
                false, Enemy.SpawnEffectType.Poof,
                new float[] { 0 })
                .xBehaviour as SkeletonAI;
                xAI.fAggroDistance = 1000;
                this.lxEnemies.Add(xAI.xOwner);   
            }
            else if (enType == EnemyCodex.EnemyTypes.GhostShip_Wizard)
            {
                // Wizards spawn without an effect and get a fixed home rectangle that is larger
                // than recFightBounds.
                WizardAI xAI = Program.game._EntityMaster_AddEnemy(
                    EnemyCodex.EnemyTypes.GhostShip_Wizard,
                    Utility.RandomizePositionInsideRectangle(recFightBounds, CAS.RandomInLogic),
                1, 0, false, Enemy.SpawnEffectType.None, new float[] { 0 }).xBehaviour as WizardAI;
                xAI.xOwner.xBehaviour.recHomeRectangle = new Rectangle(166, 237, 310, 330);
                xAI.fAggroDistance = 1000;

                this.lxEnemies.Add(xAI.xOwner);
            }
            else
            {
                // The extra parameter is 0 for a Hauntie and 1 for any other type here.
                Enemy enSpawned = Program.game._EntityMaster_AddEnemy(enType, Utility.RandomizePositionInsideRectangle(recFightBounds, CAS.RandomInLogic),
                    1, 0, false, Enemy.SpawnEffectType.Poof, new float[] { enType == EnemyCodex.EnemyTypes.GhostShip_Hauntie ? 0 : 1 });
                enSpawned.xBehaviour.recHomeRectangle = recFightBounds;
                this.lxEnemies.Add(enSpawned);

                if (enType == EnemyCodex.EnemyTypes.GhostShip_Hauntie)
                {
                    HauntieAI xAI = enSpawned.xBehaviour as HauntieAI;
                    xAI.fAggroDistance = 1000;
                }
                else if (enType == EnemyCodex.EnemyTypes.GhostShip_Crabby)
                {
                    CrabbyAI xAI = enSpawned.xBehaviour as CrabbyAI;
                    xAI.fAggroDistance = 1000;
                }
            }
        }

        

        public void EncounterWon()
        {
            bInFight = false;

            // Once this flag is set, StartFight refuses to begin the fight again.
            CAS.Flags.Add(FlagCodex.FlagID.GhostShip_DualPaintingFightEncounterWon);

            // Opens the fences and removes the barricades so players can leave.
            foreach (var spear in lxSpears)
            {
                spear.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            foreach (var collider in lcolFightColliders)
            {
                Program.game.xCollisionMaster.UnregisterCollider(collider);
            }

            // Clients repeat this through instruction 1 rather than deciding the win themselves.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }
        }

        public void StartFight()
        {
            // Returns early if the fight was already won or is running, so repeated triggers do
            // nothing.
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_DualPaintingFightEncounterWon))
                return;

            if (bInFight)
                return;

            bInFight = true;

            // The barricades block movement only from here until EncounterWon.
            for (int i = 0; i < lcolFightColliders.Count; i++)
            {
                Program.game.xCollisionMaster.RegisterStaticCollider(lcolFightColliders[i]);
            }
        }

        /// <summary>
        /// Instruction 0 starts the fight and 1 ends it; any other ID is ignored.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                StartFight();
            }
            else if (byInstructionID == 1)
            {
                EncounterWon();
            }
        }
    }
}
