/*
 * Runs the monkey barrel encounter of this area and the orb reveal that follows it.
 * StartMonkeyBarrelFight registers the arena colliders and starts raising spear fences. From then
 * on, Update (on any role but client) spawns one enemy or revives one statue every 90 updates in a
 * fixed order, switches the throw piles by how many barrels lie in the arena, and prunes defeated
 * enemies from lxMankis. Once eight spawn steps are done and lxMankis is empty,
 * MonkeyBarrelEncounterWon tears the arena down, sets the story flag and starts the
 * iSpawnTheDarnOrb countdown. Clients follow the server through OnInstruction codes 0, 1 and 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class TaiMing_Zone03_FirstFightController : Bagman
    {
        #region overridden asbtract functions
        /// <summary>
        /// Fills in the two monkey spawn points and the two arena colliders; the colliders are only
        /// put into the collision master by StartMonkeyBarrelFight and taken out again in
        /// MonkeyBarrelEncounterWon.
        /// </summary>
        public override void OnAdd()
        {
            lv2PossibleSpawnLocations.Add(new Vector2(540, 129));
            lv2PossibleSpawnLocations.Add(new Vector2(85, 292));

            lcolMonkeyBarrelFightColliders.Add(new BoxCollider(265, 319, 125, 180));
            lcolMonkeyBarrelFightColliders.Add(new BoxCollider(559, 190, 60, 55));
        }

        /// <summary>
        /// Counts bouncing barrels among all dynamic environments whose position falls inside a
        /// fixed arena rectangle; Update compares this count with the difficulty to switch the
        /// throw piles off.
        /// </summary>
        public int GetNumberOfActiveBarrels()
        {
            int iRolep = 0;

            // Covers x 74 to 569 and y 105 to 331.
            Rectangle recToCheck = new Rectangle(74, 105, 495, 226);
            foreach (DynamicEnvironment xEnv in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                if (recToCheck.Contains(Utility.Vector2ToPoint(xEnv.xTransform.v2Pos)) && xEnv.enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel)
                    iRolep++;
            }
            return iRolep;
        }
        #endregion

        #region extra members
        /// <summary>
        /// While true, Update runs the spear raising and, off client, the spawn loop; it is cleared
        /// on win so the win path runs once.
        /// </summary>
        public bool bInMonkeyBarrelFight = false;
        /// <summary>
        /// Enemies of the current encounter still alive: monkeys, revived statues and the other
        /// spawns. Its count caps how many can be up at once, and its emptiness ends the fight.
        /// </summary>
        public List<Enemy> lxMankis = new List<Enemy>();
        /// <summary>
        /// One is picked at random for each monkey spawn; SpawnMonkeyHere aims a monkey at the
        /// point with x below 300 right and up, and one at any other point straight left.
        /// </summary>
        public List<Vector2> lv2PossibleSpawnLocations = new List<Vector2>();

        /// <summary>
        /// Handed to every spawned monkey; Update sets their bActive without a null check, so both
        /// must be assigned before the fight runs on any role but client.
        /// </summary>
        public MonkeyThrowPile xPileRight;
        public MonkeyThrowPile xPileLeft;

        /// <summary>
        /// Two box colliders registered as static colliders for the length of the fight.
        /// </summary>
        List<Collider> lcolMonkeyBarrelFightColliders = new List<Collider>();

        /// <summary>
        /// Spear fence effects raised at fight start; switched to animation 2 on win.
        /// </summary>
        List<SortedAnimated> lxMonkeyBarrelSpears = new List<SortedAnimated>();

        /// <summary>
        /// Fight updates counted off client; a spawn tick happens when it is a multiple of 90.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// 0 means no spears are being raised; StartMonkeyBarrelFight sets it to 1, and Update
        /// increments it and raises one pair every 6 counts. Counts 6, 12 … 42 give pair indices 0
        /// to 6, after which it drops back to 0, so 7 pairs (14 effects) appear.
        /// </summary>
        private int iMonkeyBarrelSpearCounter = 0;

        /// <summary>
        /// Spawn steps taken, including statues and non-monkey enemies; its value picks the next
        /// step in Update, and the fight can end only once it reaches 8.
        /// </summary>
        public int iMonkisSpawned = 0;

        /// <summary>
        /// Update revives indices 0 and 1, so at least two statues must be present when the fight
        /// runs.
        /// </summary>
        public List<Behaviours.BasicStatueAI> lxStatues = new List<Behaviours.BasicStatueAI>();

        /// <summary>
        /// Home area given to the Moss spawns; monkeys get their own rectangle in SpawnMonkeyHere.
        /// </summary>
        public Rectangle recHomeRectangle = new Rectangle(81, 119, 477, 199);

        /// <summary>
        /// 0 while idle; set to 1 on win, then incremented each Update, with the converging
        /// particles at 2 and the orb setup at 30.
        /// </summary>
        public int iSpawnTheDarnOrb = 0; //the moron variable cause I need a relative counter
        #endregion

        /// <summary>
        /// Spawns one monkey at v2Pos with the given enemy ID, sets up its AI for this fight and
        /// counts it as a spawn step.
        /// </summary>
        public void SpawnMonkeyHere(Vector2 v2Pos, ushort iID)
        {
            Vector2 v2Dir = new Vector2(1, 0);
            // Left side: X is 0 to 9 and Y 0 to -4 before normalizing, so the monkey faces right
            // and up; for example (8, -3) becomes about (0.94, -0.35).
            if (v2Pos.X < 300)
            {
                v2Dir.X = CAS.RandomInLogic.Next(10);
                v2Dir.Y = -CAS.RandomInLogic.Next(5);
                v2Dir = Utility.Normalize(v2Dir);
            }
            else
            {
                v2Dir.X = -1;
                v2Dir.Y = 0;
                v2Dir = Utility.Normalize(v2Dir);
            }

            // The heading goes into the enemy's init floats after the leading 2.
            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(iID, EnemyCodex.EnemyTypes.TimeTemple_Monkey, v2Pos, 1, 0, Enemy.SpawnEffectType.Wind_Puff, false, true, new float[] { 2, v2Dir.X, v2Dir.Y });
            lxMankis.Add(xEnemy);
            Behaviours.MonkeyAI xMonAI = xEnemy.xBehaviour as Behaviours.MonkeyAI;
            xMonAI.recHomeRectangle = new Rectangle(85, 131, 473, 187); //the scaffold above the entrance counts!
            xMonAI.bPassiveMonkey = true;
            xMonAI.fAggroDistance = 1000;
            // Both piles go to every monkey so each can use either one.
            xMonAI.lxPilesAvailable.Add(xPileLeft);
            xMonAI.lxPilesAvailable.Add(xPileRight);
            xMonAI.fExtraPickupChance = 0.2f;

            ++iMonkisSpawned;
        }

        /// <summary>
        /// Revives statue iWhich and enrolls it in lxMankis so the win check waits for it; an elite
        /// revive also sends instruction 2 with the index so clients make the same statue elite.
        /// </summary>
        public void ReviveStatue(int iWhich, bool bElite)
        {
            lxStatues[iWhich].Revive();
            if (bElite)
            {
                Program.game._Enemy_MakeElite(lxStatues[iWhich].xOwner, true);
                SendNetworkInstruction(2, iWhich);   
            }
            lxStatues[iWhich].fAggroDistance = 1000;
            lxMankis.Add(lxStatues[iWhich].xOwner);
        }

        /// <summary>
        /// Each update advances the orb reveal if it is running, then the fight logic.
        /// </summary>
        public override void Update()
        {
            // After the win this counts up without end; only the values 2 and 30 do anything.
            if (iSpawnTheDarnOrb > 0)
            {
                ++iSpawnTheDarnOrb;

                Vector2 v2WorldCenter = new Vector2(446, 165);

                Vector2 v2OnTop = v2WorldCenter + new Vector2(0, -14);

                if (iSpawnTheDarnOrb == 2)
                {
                    // Sixty particles start i*3 units out (0 to 177) around the orb top and move
                    // back toward it at speed fPos/30, so near and far ones close in together.
                    for (int i = 0; i < 60; ++i)
                    {
                        Vector2 rndDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        float fPos = ((float)i * 3);

                        _Effect_MovingAnimated xDangerBounce = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2OnTop + (rndDir * fPos), SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium, -rndDir * fPos / 30f, 30, 0, 1.0f, RenderMaster.SubRenderLayer.AboveSorted));
                        xDangerBounce.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.5f;
                    }
                }

                // The orb appears: shake, twenty outward particles, the orb parts wrapped in one
                // watcher, ground particles, a small static collider at the orb, the flag trigger,
                // an examine icon and a white fade-in.
                if (iSpawnTheDarnOrb == 30)
                {
                    Program.game.xCamera.SetShake(30);
                    for (int i = 0; i < 20; ++i)
                    {
                        Vector2 rndDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        // Outward speed runs from 20/16 = 1.25 at i 0 to 115/16 ≈ 7.2 at i 19.
                        float fPos = ((float)i * 5) + 20;

                        int iColor = CAS.RandomInVisual.Next(3);

                        _Effect_MovingAnimated xDangerBounce = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2OnTop, SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium, rndDir * fPos / 16f, 30, 0, 0.9f, RenderMaster.SubRenderLayer.AboveSorted));
                    }

                    SortedAnimated xOrb = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2WorldCenter, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FlashbackOrb_Sphere, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Watchers.FlashbackOrbEffect xOrbEffect = new Watchers.FlashbackOrbEffect(xOrb,
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(v2WorldCenter, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FlashbackOrb_Blob, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)),
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(v2WorldCenter, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_FlashbackOrb_Highlight, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)),
                        new StaticRenderComponent(Program.game.Content.Load<Texture2D>("Bkg/Zone016_TimeTemple/Flashbacks/Sphere/Shadow"), new TransformComponent(v2WorldCenter)));

                    Program.game._EntityMaster_AddWatcher(xOrbEffect, true);

                    Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalEffectSpawner(SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftGroundParticleSmall, v2WorldCenter, 10, 40, 20, -1, 0, true), true);

                    Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(437, 161, 18, 9));

                    FlagInteractionTrigger xTrigger = Program.game._EntityMaster_AddDynamicEnvironment(60000, DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, v2WorldCenter, 0, 1) as FlagInteractionTrigger;


                    // The trigger is tied to the flashback orb 05 flag and to the local player's
                    // number on the server.
                    xTrigger.SetInfo(new BoxCollider(new Rectangle(427, 156, 37, 19)), 4, FlagCodex.FlagID._MainStory_TimeTemple_FlashbackOrb05, Program.game.xLocalPlayer.xEntity.byPlayerNumberOnServer);
                    xTrigger.bIsPlate = false;
                    xTrigger.bEnforceDirection = false;
                    xTrigger.fPartyRadius = 30;

                    Program.game._SpecialConditions_AddExamineIcon(new Vector2(448, 134), new Rectangle(333, 93, 244, 178));

                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOrb.xRenderComponent, 10), true);
                }
            }

            // Spear raising runs on every role; spawning and the win check run only off client,
            // and clients learn of the win through instruction 1.
            if (bInMonkeyBarrelFight)
            {
                if (iMonkeyBarrelSpearCounter > 0)
                {
                    ++iMonkeyBarrelSpearCounter;

                    if (iMonkeyBarrelSpearCounter % 6 == 0)
                    {
                        // Count 6 gives index 0, so the first small spear sits at x 287 and the
                        // first large one at y 204; index 6 puts them at x 347 and y 234.
                        int iSpawnNum = (iMonkeyBarrelSpearCounter / 6) - 1;

                        lxMonkeyBarrelSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(287 + 10 * iSpawnNum, 325), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        lxMonkeyBarrelSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(559, 204 + 5 * iSpawnNum), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        if (iSpawnNum >= 6)
                            iMonkeyBarrelSpearCounter = 0;
                    }
                }

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    iCounter++;

                    int iNumber = GetNumberOfActiveBarrels();
                    // At difficulty 0 the piles switch off while 3 or more barrels are in the
                    // arena and back on when fewer remain.
                    if (iNumber >= 3 + CAS.DifficultySetting)
                    {
                        xPileLeft.bActive = false;
                        xPileRight.bActive = false;
                    }
                    else
                    {
                        xPileLeft.bActive = true;
                        xPileRight.bActive = true;
                    }

                    // Integer division: 1 player allows 3 living enemies at once, 2 or 3 players
                    // allow 4, and 4 players allow 5.
                    int iMaxSpawnedWaves = 3 + (CAS.NumberOfPlayers / 2);
                    int iMaxTotalMonkeys = 8;

                    // Spawn chain by iMonkisSpawned: 0 monkey, 1 statue 0, 2 monkey, 3 Moss, 4
                    // elite statue 1, 5 monkey, 6 Moss, 7 Echo; the final branch increments
                    // through SpawnMonkeyHere.
                    if (lxMankis.Count < iMaxSpawnedWaves && iMonkisSpawned < iMaxTotalMonkeys && iCounter % (30 * 3) == 0)
                    {
                        if (iMonkisSpawned == 1)
                        {
                            ReviveStatue(0, false);
                            ++iMonkisSpawned;
                        }
                        else if (iMonkisSpawned == 3)
                        {
                            lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, Utility.RandomizePositionInsideRectangle(new Rectangle(137, 142, 346, 146), CAS.RandomInLogic), 1, 0));
                            lxMankis[lxMankis.Count - 1].xBehaviour.recHomeRectangle = recHomeRectangle;
                            ++iMonkisSpawned;
                        }
                        else if (iMonkisSpawned == 4)
                        {
                            ReviveStatue(1, true);
                            ++iMonkisSpawned;
                        }
                        else if (iMonkisSpawned == 6)
                        {
                            lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, Utility.RandomizePositionInsideRectangle(new Rectangle(137, 142, 346, 146), CAS.RandomInLogic), 1, 0));
                            lxMankis[lxMankis.Count - 1].xBehaviour.recHomeRectangle = recHomeRectangle;
                            ++iMonkisSpawned;
                        }
                        else if (iMonkisSpawned == 7)
                        {
                            lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Echo, Utility.RandomizePositionInsideRectangle(new Rectangle(155, 150, 331, 156), CAS.RandomInLogic), 1, 0, true));
                            ++iMonkisSpawned;
                        }
                        else
                        {
                            Vector2 v2Pos = lv2PossibleSpawnLocations[CAS.RandomInLogic.Next(lv2PossibleSpawnLocations.Count)];
                            SpawnMonkeyHere(v2Pos, Enemy.iIDPool++);
                        }
                    }

                    // RemoveAt(i--) keeps i on the element that slid into the removed slot.
                    for (int i = 0; i < lxMankis.Count; ++i)
                    {
                        if (lxMankis[i].bDefeated)
                            lxMankis.RemoveAt(i--);
                    }

                    // Needs all eight steps taken and every enemy defeated; with the 90-update
                    // spacing, spawning alone takes at least 720 counted updates.
                    if (lxMankis.Count == 0 && iMonkisSpawned >= iMaxTotalMonkeys)
                    {
                        MonkeyBarrelEncounterWon();
                    }
                }
            }
        }

        /// <summary>
        /// Ends the fight; runs off client from Update and on clients through instruction 1.
        /// </summary>
        public void MonkeyBarrelEncounterWon()
        {
            bInMonkeyBarrelFight = false;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Every bouncing barrel in the entity master is destroyed, not just those inside
                // the arena rectangle.
                foreach (DynamicEnvironment xDan in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (xDan is MonkeyThrowThing_BouncingBarrel)
                        (xDan as MonkeyThrowThing_BouncingBarrel).Destroy();
                }
            }

            // Spear fences switch to animation 2 and the fight colliders are unregistered.
            foreach (SortedAnimated xAnim in lxMonkeyBarrelSpears)
                xAnim.xRenderComponent.AsAnimated().SwitchAnimation(2);
            foreach (Collider xC in lcolMonkeyBarrelFightColliders)
                Program.game.xCollisionMaster.UnregisterCollider(xC);
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(1);

            CAS.Flags.Add(FlagCodex.FlagID.TimeTemple_Approach02_MonkeyFightWon);

            // Starts the orb reveal; Update advances it from its next call.
            iSpawnTheDarnOrb = 1;
        }

        /// <summary>
        /// The guard keeps a repeated start, such as instruction 0 arriving again, from registering
        /// the colliders twice or restarting the spears.
        /// </summary>
        public void StartMonkeyBarrelFight()
        {
            if (bInMonkeyBarrelFight)
                return;

            bInMonkeyBarrelFight = true;
            for (int i = 0; i < lcolMonkeyBarrelFightColliders.Count; ++i)
                Program.game.xCollisionMaster.RegisterStaticCollider(lcolMonkeyBarrelFightColliders[i]);

            iMonkeyBarrelSpearCounter = 1;
        }

        /// <summary>
        /// Server-sent codes: 0 starts the fight, 1 wins it, and 2 makes statue afParams[0] elite.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                StartMonkeyBarrelFight();
            }
            else if (byInstructionID == 1)
            {
                MonkeyBarrelEncounterWon();
            }
            else if (byInstructionID == 2)
            {
                int iWhich = (int)afParams[0];
                Program.game._Enemy_MakeElite(lxStatues[iWhich].xOwner, true);
            }
        }

    }
}
