/*
 * Runs the two-fae boss encounter: a ring of thorns placed one per tick, an autumn wind gust that
 * pushes players and scatters leaf effects, and the shared end-of-fight sequence. Update handles
 * thorns and wind on every peer, but only a non-client peer checks for defeat and broadcasts
 * instruction 2. OnInstruction applies the numbered steps sent across the network: thorn start and
 * mid-spawn sync, season change, wrap-up, wind direction and orb effects. Wind state and counters
 * are shared between Update, EndFight and instruction 6, so any of them can reset a gust.
 */
using Microsoft.Xna.Framework;
using SoG;
using System.Collections.Generic;
using System;
using Behaviours;
using Quests;

namespace Bagmen
{
    //just a message conveyor for the fae boss fight
    public class FaeElderBattleBagman : Bagman
    {
        /// <summary>
        /// Cast from the constructor argument; its sSubAction and iWindDirection start a gust, and
        /// in instruction 1 its owner takes the summer fae's base stats.
        /// </summary>
        public AutumnFaeAI xAutumnFae; //main boss
        public SummerFaeAI xSummerFae;

        /// <summary>
        /// Set by instruction 0; instruction 4 shows the skill popup only while this is still
        /// false, so those two paths never both show it.
        /// </summary>
        bool bShownSeasonSkillInfo; //need to show info about season switching skill right after the boss fight

        /// <summary>
        /// Update treats any non-zero value other than 1 or 2 like left, spawning leaves at the
        /// right edge.
        /// </summary>
        int iWindState = 0; //0 - no wind, 1 - right, 2 - up, 3 - left
        /// <summary>
        /// Counts ticks of an active gust: tick 100 starts the loop sound, tick 300 ends the gust,
        /// and the value modulo 3 picks the leaf colour.
        /// </summary>
        int iWindCounter = 0; //main counter for wind

        int iThornsSpawned = 0; //used when loading in the middle of thorn summoning
        /// <summary>
        /// -1 while thorns are being summoned, 0 during the fight with the defeat check, 1 after
        /// EndFight, which Update has no branch for.
        /// </summary>
        public int iState = 0;
        /// <summary>
        /// Reset to 0 by instruction 5 and incremented before use, so the first summoning tick uses
        /// thorn index 1.
        /// </summary>
        int iCounter = 0;

        List<Collider> lxSurroundingColliders = new List<Collider>(); //for protecting the arena

        /// <summary>
        /// Holds the playing wind loop; null when none plays, which StopWindSound relies on.
        /// </summary>
        public SoundSystem.CueWrapper xWindCue = null;

        /// <summary>
        /// Both casts throw if the behaviours are not the expected fae types; the two AIs are then
        /// linked to each other.
        /// </summary>
        public FaeElderBattleBagman(EnemyBehaviour xAutumnFae, EnemyBehaviour xSummerFae)
        {
            this.xAutumnFae = (AutumnFaeAI)xAutumnFae;
            this.xSummerFae = (SummerFaeAI)xSummerFae;

            this.xAutumnFae.xSummer = this.xSummerFae; //for easier reference in behavior
            this.xSummerFae.xAutumn = this.xAutumnFae;
        }

        public override void OnAdd()
        {
        }

        public override void Update()
        {
            // Incremented before the state check, so during summoning the tick number doubles as
            // the thorn index.
            iCounter++;

            if (iState == -1) // SUMMER SUMMONS THORNS FIRST
            {

                // One thorn per tick. Example: i = 16 gives angle 2π·0.25 − π/2 = 0; i = 64 gives
                // 3π/2, the same direction as index 0, which closes the ring.
                int i = iCounter;
                // Records how many thorns the ring already has, so the mid-spawn sync in
                // instruction 1 can start after this index and not place any thorn twice.
                iThornsSpawned = i; //for sync on middle spawn

                float fCurAngle = 2 * (float)Math.PI * (i / 64.0f) - (float)Math.PI / 2.0f; //angle to spawn thorn

                Vector2 v2DirToCenter = Utility.RadiansToVector2(fCurAngle); //vector to spawn thorn

                // Offsets are scaled by 140 horizontally and 98 vertically (140 × 0.7), so the
                // ring is squashed around this fixed arena point.
                Vector2 v2Center = new Vector2(320, 360);

                DynamicEnvironmentCodex.bClientCreationEnabled = false; //make sure it's a server-controlled instance
                DamagingCrateArchetype xSpawnedCrate = (DamagingCrateArchetype)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SummerFaeThorns, v2Center + v2DirToCenter * 140.0f * new Vector2(1.0f, 0.7f));
                // The combat collider group is switched off and the collider layer mask replaced
                // before client creation is re-enabled.
                xSpawnedCrate.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xSpawnedCrate.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[2] { 1, 30 }));
                DynamicEnvironmentCodex.bClientCreationEnabled = true;

                xSpawnedCrate.xAttackPhase.xStats.iBaseDamage = 40; //more dmg!

                //make it seem like tehy spawn with wind
                ((SeasonChangeBagman)Program.game.xEntityMaster.dbyxBagmen[0]).AddAffectedEntity(xSpawnedCrate);

                // After index 64 the fight moves to state 0; the return below skips wind and
                // defeat checks on every summoning tick.
                if (i == 64)
                {
                    iState = 0;
                }
                return;
            }
            else if (xAutumnFae.sSubAction == "blowing" && iWindState == 0) //if started blowing
            {
                // Latched once per gust: iWindState stays non-zero until the gust ends, so this
                // branch does not fire again mid-gust. The server forwards the direction with
                // instruction 6 so clients match it.
                iWindState = xAutumnFae.iWindDirection;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    SendNetworkInstruction(6, iWindState);
                }
            }

            // The gust only advances while the autumn fae is not in stasis; the counter pauses
            // otherwise.
            if (iWindState != 0 && !xAutumnFae.xOwner.bInStasis)
            {
                iWindCounter++;

                // The loop sound starts at tick 100, not at the start of the gust.
                if (iWindCounter == 100)
                {
                    StartWindSound();
                }

                if (Utility.IsWithinRange(xAutumnFae.xOwner.xRenderComponent.iActiveAnimation, 16, 19)) //make sure it's the projectile and no other leaves
                {
                    Vector2 v2SpawnPoint;
                    if (iWindState == 1) //right
                    {
                        // Right-blowing leaves start at the fixed x of -20 and a random y within
                        // the 360 rows below the camera top.
                        v2SpawnPoint = new Vector2(-20, CAS.RandomInVisual.Next(360) + Program.game.xCamera.v2TopLeft.Y);
                    } else if (iWindState == 2) { //up
                        // Up-blowing leaves start 20 above the camera top at a random x within 640
                        // columns of the camera's left edge.
                        v2SpawnPoint = new Vector2(Program.game.xCamera.v2TopLeft.X + CAS.RandomInVisual.Next(640), Program.game.xCamera.v2TopLeft.Y - 20);
                    } else
                    {
                        // Reached for state 3 and any other non-zero state: leaves start at x 660.
                        v2SpawnPoint = new Vector2(660, CAS.RandomInVisual.Next(360) + Program.game.xCamera.v2TopLeft.Y);
                    }

                    //spawn different leaves each i3
                    if (iWindCounter % 3 == 0)
                    {
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnPoint, SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafYellow, Utility.AnimationDirectionToVector2(iWindState) * 10, 300));
                    } else if (iWindCounter % 3 == 1)
                    {
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnPoint, SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafRed, Utility.AnimationDirectionToVector2(iWindState) * 10, 300));
                    } else if (iWindCounter % 3 == 2)
                    {
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnPoint, SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafOrange, Utility.AnimationDirectionToVector2(iWindState) * 10, 300));
                    }
                    
                    // Players move 1.5 units on each tick the projectile animation plays, so a
                    // full 300-tick gust pushes at most 450 units.
                    float fSpeed = 1.5f;

                    Vector2 v2WindDirection = Utility.AnimationDirectionToVector2(iWindState);

                    //IMPORTANT: weird wind for non-summon players
                    foreach (PlayerView xData in Program.game.dixPlayers.Values)
                    {
                        // Players whose active animation is in 2600 to 2618 are left in place.
                        if (!Utility.IsWithinRange(xData.xEntity.xRenderComponent.iActiveAnimation, 2600, 2618))
                        {
                            // Position is changed directly, on every peer, for every entry in
                            // dixPlayers.
                            xData.xEntity.xTransform.v2Pos += v2WindDirection * fSpeed;
                        }
                    }
                }

                // The gust also ends early if the autumn fae is defeated; ExitBlow is only called
                // while it is still alive.
                if (iWindCounter >= 300 || xAutumnFae.xOwner.bDefeated)
                {
                    iWindCounter = 0;
                    iWindState = 0;
                    if (!xAutumnFae.xOwner.bDefeated)
                    {
                        xAutumnFae.ExitBlow();
                    }

                    StopWindSound();
                }

            }

            // Clients stop here, so only a non-client peer decides when the fight ends.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) return;

            if (iState == 0)
            {
                // Ends when the summer fae's HP reaches zero or both fae are defeated.
                if (xSummerFae.xOwner.xBaseStats.iHP <= 0 || (xSummerFae.xOwner.bDefeated && xAutumnFae.xOwner.bDefeated))
                {
                    // EndFight moves to state 1, so this check cannot fire twice; instruction 2
                    // makes the other peers run EndFight as well.
                    EndFight();
                    SendNetworkInstruction(2);
                }
            }
        }

        /// <summary>
        /// Clears the wind state and sound, records the autumn fae in the local journal, closes
        /// both HP bars, destroys thorns and loads the post-fight cutscene. Server and clients both
        /// reach it, through Update and instruction 2.
        /// </summary>
        public void EndFight() //common fight ending routine, triggered on autumn dying, summer dying or both of them dying
        {
            iWindCounter = 0;
            iWindState = 0;

            iState = 1;
            iCounter = 0;

            StopWindSound();

            CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(EnemyCodex.EnemyTypes.AutumnFae);

            //interrupt HP draw
            ((xSummerFae.xOwner as Boss).xHPRenderComponent as MiniBossHPRenderComponent).bForceClose = true;
            ((xAutumnFae.xOwner as Boss).xHPRenderComponent as MiniBossHPRenderComponent).bForceClose = true;

            //remove live thorns
            foreach (DynamicEnvironment xObject in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                // Matches by numeric enum value, RoseThorn_Basic through FaeElderGrassThorn
                // inclusive, so it depends on the order of those enum members.
                if ((ushort)xObject.enType >= (ushort)DynamicEnvironmentCodex.ObjectTypes.RoseThorn_Basic && (ushort)xObject.enType <= (ushort)DynamicEnvironmentCodex.ObjectTypes.FaeElderGrassThorn)
                {
                    ((DamagingCrateArchetype)xObject).Destroy();
                }
            }
            // The cutscene is loaded last, after thorns and HP bars are gone.
            Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_SeasonTemple_PostFaeBattle));
        }

        /// <summary>
        /// Keeps every arena collider in a list so instruction 4 can unregister them.
        /// </summary>
        void AddCollider(Collider col)
        {
            lxSurroundingColliders.Add(col); //attach in a list to be able to remove them easily
            Program.game.xCollisionMaster.RegisterStaticCollider(col);
        }

        void StartWindSound()
        {
            // Stopping first means a second start never leaves an earlier loop playing.
            StopWindSound();
            xWindCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("WindLoop");
        }

        void StopWindSound()
        {
            // The null check makes repeated stops harmless; both EndFight and the end of a gust
            // call this.
            if (xWindCue != null)
            {
                xWindCue.Stop();
                xWindCue = null;
            }
        }

        /// <summary>
        /// Handles ids 0 to 6 and 8; any other id matches no case and does nothing.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            switch (byInstructionID)
            {
                case 0: //phase2 skill info
                    bShownSeasonSkillInfo = true;
                    Program.game._Dialogue_EnterWorldDialogue("", true, "");
                    Program.game.xDialogueSystem.SetPopUpDialogue(new GotSkillRenderComponent("SeasonChange"));
                    break;

                case 1: //start spawning thorns (middle sync)
                    DynamicEnvironmentCodex.bClientCreationEnabled = false;

                    // Resumes after the last thorn placed in state -1. Example: iThornsSpawned 20
                    // places 21 to 64; 0 places all 64; 64 places none.
                    for (int i = iThornsSpawned + 1; i <= 64; i++)
                    {
                        float fCurAngle = 2 * (float)Math.PI * (i / 64.0f) - (float)Math.PI / 2.0f;
                        Vector2 v2DirToCenter = Utility.RadiansToVector2(fCurAngle);
                        Vector2 v2Center = new Vector2(320, 360);
                        DamagingCrateArchetype xSpawnedCrate = (DamagingCrateArchetype)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SummerFaeThorns, v2Center + v2DirToCenter * 140.0f * new Vector2(1.0f, 0.7f));
                        xSpawnedCrate.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                        xSpawnedCrate.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[2] { 1, 30 }));
                        ((SeasonChangeBagman)Program.game.xEntityMaster.dbyxBagmen[0]).AddAffectedEntity(xSpawnedCrate);
                        xSpawnedCrate.xAttackPhase.xStats.iBaseDamage = 40;
                    }
                    DynamicEnvironmentCodex.bClientCreationEnabled = true;

                    // Both fae start acting only after the ring and arena walls exist.
                    xAutumnFae.bActive = true;
                    xSummerFae.bActive = true;

                    // placing colliders to protect the boss arena (create an arena)
                    AddCollider(new BoxCollider(new Rectangle(66, 232, 232, 84), MathHelper.ToRadians(-40)));
                    AddCollider(new BoxCollider(new Rectangle(199, 199, 255, 68), MathHelper.ToRadians(0)));
                    AddCollider(new BoxCollider(new Rectangle(193, 220, 111, 56), MathHelper.ToRadians(-18)));
                    AddCollider(new BoxCollider(new Rectangle(334, 240, 246, 76), MathHelper.ToRadians(45)));
                    AddCollider(new BoxCollider(new Rectangle(328, 219, 143, 60), MathHelper.ToRadians(23)));
                    AddCollider(new BoxCollider(new Rectangle(455, 291, 68, 142), MathHelper.ToRadians(0)));
                    AddCollider(new BoxCollider(new Rectangle(116, 291, 68, 142), MathHelper.ToRadians(0)));
                    AddCollider(new BoxCollider(new Rectangle(100, 420, 204, 80), MathHelper.ToRadians(41)));
                    AddCollider(new BoxCollider(new Rectangle(213, 453, 222, 92), MathHelper.ToRadians(0)));
                    AddCollider(new BoxCollider(new Rectangle(362, 416, 170, 93), MathHelper.ToRadians(-37)));
                    AddCollider(new BoxCollider(new Rectangle(199, 441, 94, 54), MathHelper.ToRadians(19)));

                    // The autumn fae takes the summer fae's stats, so the fight is tracked through
                    // one set of base stats with one boss bar.
                    xAutumnFae.xOwner.xBaseStats = xSummerFae.xOwner.xBaseStats; //use boss HP
                    (xAutumnFae.xOwner as Boss).xHPRenderComponent = new MiniBossHPRenderComponent(xAutumnFae.xOwner, CAS.RegionContent, 211); //boss HP bar
                    ((xAutumnFae.xOwner as Boss).xHPRenderComponent as MiniBossHPRenderComponent).sNameOverride = CAS.GetLibraryText("Enemies", "ElderFaes_Name");
                    ((xAutumnFae.xOwner as Boss).xHPRenderComponent as MiniBossHPRenderComponent).bNameOverrideTranslated = CAS.TranslationExists("Enemies", "ElderFaes_Name");

                    (xAutumnFae.xOwner as Boss).EnterBattle();

                    // Setting state 0 here also ends any summoning still running in Update.
                    iCounter = 0;
                    iState = 0; //start normal fight
                    break;

                case 2: //end fight
                    EndFight();
                    break;
                case 3: //change to fall
                    // The first bagman slot is read as the season changer, the same lookup used
                    // when spawning thorns.
                    SeasonChangeBagman xSeason = (SeasonChangeBagman)Program.game.xEntityMaster.dbyxBagmen[0];
                    xSeason.ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Fall, new Vector2(303, 320));
                    break;
                case 4: //post-fight wrapup 
                    // Records completion in session flags and the local quest log before any
                    // popup.
                    Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._DungeonTemple_FaeFightFinished);

                    Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._DoStuff_DefeatAutumnElder, true);

                    if (!bShownSeasonSkillInfo) //sync issues: if player entered the room after the the boss, the won't get the info about season change
                    {
                        Program.game._Dialogue_EnterWorldDialogue("", true, ""); //unlocked season changing!
                        Program.game.xDialogueSystem.SetPopUpDialogue(new GotSkillRenderComponent("SeasonChange"));
                    }

                    // Removes the arena walls registered by instruction 1.
                    foreach (Collider col in lxSurroundingColliders)
                    {
                        Program.game.xCollisionMaster.UnregisterCollider(col);
                    }

                    // The season is only changed when the first playfield pass is not already
                    // fall, so the change is not repeated.
                    if (RenderMaster.enPlayfieldPassOne != RenderMaster.PlayfieldRenderPass.Season_Fall)
                    {
                        SeasonChangeBagman xSeasonFall = (SeasonChangeBagman)Program.game.xEntityMaster.dbyxBagmen[0];
                        xSeasonFall.ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Fall, new Vector2(303, 320)); //move to middle of the temple for positioning
                    }
                    break;
                case 5:
                    // Starts summoning; with the counter reset, the next tick places thorn index
                    // 1.
                    iState = -1;
                    iCounter = 0;
                    break;
                case 6:
                    iWindCounter = 0;
                    // Clients take the server's direction and restart the count, so sound and gust
                    // length follow their own counter from here.
                    iWindState = (int)afParams[0];
                    break;
                case 8:
                    // Example: 120 / 3 gives 40 ticks, so each orb starts 120 away and moves 3 per
                    // tick for 40 ticks, reaching the spawn point.
                    float fDist = 120;
                    float fSpeed = 3;
                    float fTime = fDist / fSpeed;

                    //for making it seem like summer wind was around all the time
                    Vector2 v2SpawnSource = Program.game.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -22);

                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnSource - new Vector2(0, 1) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, new Vector2(0, 1) * fSpeed, (int)fTime, 10));
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnSource - new Vector2(0, -1) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, new Vector2(0, -1) * fSpeed, (int)fTime, 10));
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnSource - new Vector2(1, 0) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, new Vector2(1, 0) * fSpeed, (int)fTime, 10));
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnSource - new Vector2(-1, 0) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, new Vector2(-1, 0) * fSpeed, (int)fTime, 10));

                    // Diagonal directions are normalized so these orbs also start 120 away and
                    // move 3 per tick, like the axis-aligned ones.
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnSource - Vector2.Normalize(new Vector2(-0.5f, -0.5f)) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, Vector2.Normalize(new Vector2(-0.5f, -0.5f)) * fSpeed, (int)fTime, 10));
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnSource - Vector2.Normalize(new Vector2(0.5f, -0.5f)) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, Vector2.Normalize(new Vector2(0.5f, -0.5f)) * fSpeed, (int)fTime, 10));
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnSource - Vector2.Normalize(new Vector2(-0.5f, 0.5f)) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, Vector2.Normalize(new Vector2(-0.5f, 0.5f)) * fSpeed, (int)fTime, 10));
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SpawnSource - Vector2.Normalize(new Vector2(0.5f, 0.5f)) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, Vector2.Normalize(new Vector2(0.5f, 0.5f)) * fSpeed, (int)fTime, 10));
                    break;
            }
        }
    }

}
