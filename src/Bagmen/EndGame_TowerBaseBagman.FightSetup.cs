/*
 * Prepares the tower base scene for one of several boss or puzzle encounters, then starts the
 * Gundam fight, gathers what rides the elevator, pulls items toward players and toggles a bottom
 * exit. SetupForFight first clears shared game state: static colliders, scene triggers and flag
 * interaction triggers. It then resets the elevator, camera and visuals, and branches on the enemy
 * type to spawn, position and activate that encounter. StartGundamFight adds scene triggers and a
 * static collider to the same lists SetupForFight clears, so running SetupForFight afterwards
 * would drop them. SpawnBottomEntrance and DisableBottomEntrance both replace the whole zoning
 * field list of the current level.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;
using SoG;
namespace Bagmen
{
    public partial class EndGame_TowerBaseBagman : Bagman
    {
        public void SetupForFight(EnemyCodex.EnemyTypes enEnemy)
        {
            // Kept before any branch runs, so every enemy type is recorded, including types that
            // no branch below handles.
            enCurrentFight = enEnemy;

            // Static colliders are cleared before instructions 4 and 5 run, so whatever those
            // instructions register starts from an empty list.
            Program.game.xCollisionMaster.lxStaticColliders.Clear();
            OnInstruction(4, new float[0]);
            OnInstruction(5, new float[0]);

            // Flag interaction triggers are only marked for destruction, not removed here, so
            // clearing their layer bits makes their colliders match no layer until they are gone.
            Program.game.xLevelMaster.lxSceneTriggers.Clear();
            foreach (FlagInteractionTrigger trig in Program.game.xEntityMaster.dixDynamicEnvironment.Values.OfType<FlagInteractionTrigger>())
            {
                trig.bToBeDestroyed = true;
                trig.colInteractCollider.ibitLayers = 0;
            }

            xElevator.xTransform.v2Pos = new Vector2(300f, 1425f);

            // This viewport override stays in effect unless a branch below replaces it or ends it.
            CAS.Camera.OverrideViewPort(StartRoomOffset + new Vector2(394, 355), -1);
            iElevatorTravelState = 2;
            fElevatorFakeVelocity = 2f;

            // Players are only moved to the fight start points when the level was entered through
            // entry point 0.
            if (Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint == 0)
            {
                var dixStartPoints = new Dictionary<byte, Vector2>();
                dixStartPoints[0] = FirstBattlesOffset + new Vector2(324, 239);
                dixStartPoints[1] = FirstBattlesOffset + new Vector2(299, 238);
                dixStartPoints[2] = FirstBattlesOffset + new Vector2(354, 239);
                dixStartPoints[3] = FirstBattlesOffset + new Vector2(274, 240);
                foreach (PlayerView plrv in Program.game.dixPlayers.Values)
                {
                    // Only player numbers 0 to 3 have an entry, so the lookup needs every server
                    // player number to be in that range.
                    plrv.xEntity.xTransform.SetBoth(dixStartPoints[plrv.xEntity.byPlayerNumberOnServer]);
                    plrv.xEntity.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }

            iCenterMessageTextState = 0;
            rcDarkness.fAlpha = 0; fDarknessAlpha = 0;
            xMirror.xTransform.SetBoth(new Vector2(-100, 1000));
            foreach (StaticRenderComponent_Blurrable s in lrcBackgroundParts)
                s.xTransform.v2Pos.Y += 400;
            // Runs once with the reset darkness, mirror and text state, before any enemy-specific
            // setup.
            Update();

            List<byte> lbyIDs;
            if (enEnemy == EnemyCodex.EnemyTypes.Boss_ShadowSlime)
            {
                // Every candidate ID that already has an elevator extension is removed, so
                // instruction 100 runs only for the missing ones; with extensions 1 and 3 present,
                // it runs for 0 and 2.
                lbyIDs = new List<byte>() { 0, 1, 2, 3 };
                foreach (ElevatorExtention ext in lxElevatorExtentions) lbyIDs.Remove(ext.byID);
                foreach (byte byID in lbyIDs)
                    OnInstruction(100, new float[] { byID, -1 });
                xShadowSlime.xTransform.SetBoth(FirstBattlesOffset + new Vector2(324, 167));
                OnInstruction(19, new float[0]);
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.TerrorWeed)
            {
                lbyIDs = new List<byte>() { 4, 5, 6, 7 };
                foreach (ElevatorExtention ext in lxElevatorExtentions) lbyIDs.Remove(ext.byID);
                foreach (byte byID in lbyIDs)
                    OnInstruction(100, new float[] { byID, -1 });
                xTerrorWeed.xTransform.SetBoth(FirstBattlesOffset + new Vector2(324, 167));
                xTerrorWeed.xBehaviour.bActive = true;
                OnInstruction(29, new float[0]);
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry)
            {
                enCurrentFight = EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry;
                rcPuzzleHubBkg = new StaticRenderComponent();
                rcPuzzleHubBkg_Edge = new StaticRenderComponent();
                rcPuzzleHubBkg_Overlay = new StaticRenderComponent();
                OnInstruction(54, new float[0]);
                OnInstruction(55, new float[0]);
                OnInstruction(56, new float[0]);
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.PhaseMan || enEnemy == EnemyCodex.EnemyTypes.GundamMain)
            {
                // PhaseMan and GundamMain share this six-ID extension set and the same two-actor
                // setup; GundamMain differs only in the action counters set below.
                lbyIDs = new List<byte>() { 8, 9, 10, 11, 12, 13 };
                foreach (ElevatorExtention ext in lxElevatorExtentions) lbyIDs.Remove(ext.byID);
                foreach (byte byID in lbyIDs)
                    OnInstruction(100, new float[] { byID, -1 });

                xPhaseManA.xTransform.SetBoth(FirstBattlesOffset + new Vector2(195, 179));
                xPhaseManB.xTransform.SetBoth(FirstBattlesOffset + new Vector2(450, 179));
                xPhaseManA.xRenderComponent.SwitchAnimation(2);
                xPhaseManB.xRenderComponent.SwitchAnimation(2);
                xPhaseManA.xBehaviour.bActive = true;
                xPhaseManB.xBehaviour.bActive = true;
                if (enEnemy == EnemyCodex.EnemyTypes.GundamMain)
                {
                    (xPhaseManA.xBehaviour as Behaviours.PhasemanAI_MirrorVer).iActionsDone = 6;
                    (xPhaseManB.xBehaviour as Behaviours.PhasemanAI_MirrorVer).iActionsDone = 6;
                }
                // Replaces the start-room viewport override with one centred on the battle area.
                CAS.Camera.OverrideViewPort(FirstBattlesOffset + new Vector2(320, 230), -1);

                OnInstruction(39, new float[0]);
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.LivingPuzzleBlock || enEnemy == EnemyCodex.EnemyTypes.Lood_Gold || enEnemy == EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry)
            {
                // Only the puzzle branch sets the travel state back to 0, undoing the value 2 set
                // above.
                iElevatorTravelState = 0;
                // The background is created at FirstBattlesOffset.Y - 907 and later moved to
                // FirstBattlesOffset.Y - 314.
                rcPuzzleHubBkg = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHubBkg"),
                                                           new TransformComponent(new Vector2(0, FirstBattlesOffset.Y - 907)));
                rcPuzzleHubBkg.v2Offset = Vector2.Zero;
                // The overlay is given the background's own transform, so moving the background
                // also moves the overlay, which keeps its offset of (-274, -454).
                rcPuzzleHubBkg_Overlay = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHubBkg_Overlay"),
                                                                   rcPuzzleHubBkg.xTransform);
                rcPuzzleHubBkg_Overlay.v2Offset = new Vector2(-274, -454);
                // The elevator is unregistered and registered again so it renders below sorted
                // objects; it is registered after the background and before the overlay.
                xElevator.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterBackground(rcPuzzleHubBkg);
                Program.game.xRenderMaster.RegisterBelowSorted(xElevator.xRenderComponent);
                Program.game.xRenderMaster.RegisterBelowSorted(rcPuzzleHubBkg_Overlay);
                rcPuzzleHubBkg.xTransform.v2Pos.Y = FirstBattlesOffset.Y - 314;

                xMirror.xRenderComponent.SwitchAnimation(0);
                // The mirror X works out to FirstBattlesOffset.X + 324, matching the boss spawn X
                // used by the other branches.
                xMirror.xTransform.SetBoth(FirstBattlesOffset + new Vector2(10 * 32 + 4, -100));
                xMirror.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xMirror.xRenderComponent);

                if (enEnemy == EnemyCodex.EnemyTypes.LivingPuzzleBlock)
                    Program.game.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_EndGame_Tower_StartPuzzlePause);
                else if (enEnemy == EnemyCodex.EnemyTypes.Lood_Gold)
                {
                    bPuzzleDoorSpawnIsInstant = true;
                    OnInstruction(45, new float[0]);
                    OnInstruction(43, new float[0]);
                    OnInstruction(44, new float[0]);
                    // The flag pairs are checked in order (right, then left, then top door), and
                    // only the first pair whose first flag is set and whose second is not picks
                    // the cutscene; if no pair matches, no cutscene is set.
                    if (CAS.Flags.Contains((FlagCodex.FlagID)818) && !CAS.Flags.Contains((FlagCodex.FlagID)819))
                        Program.game.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_EndGame_Tower_Puzzle_DestroyRightDoor);
                    else if (CAS.Flags.Contains((FlagCodex.FlagID)816) && !CAS.Flags.Contains((FlagCodex.FlagID)817))
                        Program.game.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_EndGame_Tower_Puzzle_DestroyLeftDoor);
                    else if (CAS.Flags.Contains((FlagCodex.FlagID)814) && !CAS.Flags.Contains((FlagCodex.FlagID)815))
                        Program.game.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_EndGame_Tower_Puzzle_DestroyTopDoor);
                }
                else
                {
                    OnInstruction(45, new float[0]);
                    Program.game.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_EndGame_Tower_LeavePuzzlePause);
                }

                // Ends the viewport override set earlier in this method, so the puzzle encounter
                // runs without a fixed viewport.
                CAS.Camera.EndViewportOverride();
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                Program.game.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_EndGame_Tower_SummonLastBattle);
            else if (enEnemy == EnemyCodex.EnemyTypes.GhostShip_Dalbedex)
                Program.game.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_EndGame_Tower_SummonDalbedex);
        }

        public void StartGundamFight()
        {
            // The bag is initialised first, before the hands are made damageable and positioned.
            xGundamBag.Init();
            xGundamAI.xLeftHand.xOwner.xBaseStats.bDamageIneffective = false;
            xGundamAI.xRightHand.xOwner.xBaseStats.bDamageIneffective = false;
            // These triggers go into the scene trigger list that SetupForFight clears, so this
            // method has to run after that setup.
            foreach (ColliderLayerSwitchTrigger clst in lxGundamColSwitchTriggers)
                Program.game.xLevelMaster.lxSceneTriggers.Add(clst);
            Program.game.xCollisionMaster.RegisterStaticCollider(colGundamHeadCollider);

            // Both Elmevo hands start 40 units below the Gundam; the right hand is 25 units
            // further along X than the left.
            xGundamAI.xRightElmevoHand.xOwner.xTransform.SetBoth(xGundam.xTransform.v2Pos + new Vector2(25, 40));
            xGundamAI.xLeftElmevoHand.xOwner.xTransform.SetBoth(xGundam.xTransform.v2Pos + new Vector2(0, 40));

            xGundamAI.xRightElmevoHand.bActive = true;
            xGundamAI.xLeftElmevoHand.bActive = true;
            xGundamAI.xLeftElmevoHand.xOwner.xRenderComponent.SwitchAnimation(3000, Animation.CancelOptions.RestartIfPlaying);
            xGundamAI.xLeftElmevoHand.xOwner.xRenderComponent.SwitchAnimation(3001, Animation.CancelOptions.RestartIfPlaying);
            xGundamAI.xLeftElmevoHand.xOwner.xRenderComponent.SwitchAnimation(3000, Animation.CancelOptions.RestartIfPlaying);//switchanim doesnt function without cancelif on the first switch

            // Each hand moves straight down to its default resting X and 60 units below the
            // Gundam, using a value of 120 and queuing RestoreToDefaultPositionSoon as the
            // follow-up action.
            xGundamAI.xRightElmevoHand.MoveTo(new Vector2(xGundamAI.xRightElmevoHand.v2DefaultRestingPos.X, xGundam.xTransform.v2Pos.Y + 60), 120, false, Behaviours.ElmevoHandAI.Action.RestoreToDefaultPositionSoon);
            xGundamAI.xLeftElmevoHand.MoveTo(new Vector2(xGundamAI.xLeftElmevoHand.v2DefaultRestingPos.X, xGundam.xTransform.v2Pos.Y + 60), 120, false, Behaviours.ElmevoHandAI.Action.RestoreToDefaultPositionSoon);

            // Both hand render components are unregistered and then registered below sorted
            // objects, so they are not registered twice.
            xGundamAI.xLeftElmevoHand.xOwner.xRenderComponent.Unregister();
            xGundamAI.xRightElmevoHand.xOwner.xRenderComponent.Unregister();
            Program.game.xRenderMaster.RegisterBelowSorted(xGundamAI.xLeftElmevoHand.xOwner.xRenderComponent, 0);
            Program.game.xRenderMaster.RegisterBelowSorted(xGundamAI.xRightElmevoHand.xOwner.xRenderComponent, 0);
            xGundamAI.xRightElmevoHand.hsSlask.Add("ShadowActive");
            xGundamAI.xLeftElmevoHand.hsSlask.Add("ShadowActive");
        }

        // Returns all TransformComponents that one chooses to take with them on the elevator upon arrival
        public List<TransformComponent> GetStuffThatGoOnTheElevator()
        {
            // A new list is built on each call, with the elevator first, then every player, then
            // the listed pet and companion NPCs and summoned cloud and plant spells.
            List<TransformComponent> lxOutput = new List<TransformComponent>();
            lxOutput.Add(xElevator.xTransform);

            foreach (PlayerView xPlayerView in Program.game.dixPlayers.Values)
                lxOutput.Add(xPlayerView.xEntity.xTransform);

            foreach (NPC xNPC in Program.game.dixNPCList.Values)
            {
                // Only these NPC types are carried along; any other NPC stays where it is.
                if (xNPC.enType == NPCCodex.NPCTypes.CombatPet_IceGolemLv1 || xNPC.enType == NPCCodex.NPCTypes.CombatPet_IceGolemLv2 || xNPC.enType == NPCCodex.NPCTypes.CombatPet_IceGolemLv3 ||
                    xNPC.enType == NPCCodex.NPCTypes.CombatPet_SlimeStaff_Blue || xNPC.enType == NPCCodex.NPCTypes.CombatPet_SlimeStaff_Green || xNPC.enType == NPCCodex.NPCTypes.CombatPet_SlimeStaff_Red ||
                    xNPC.enType == NPCCodex.NPCTypes.CombatPet_SlimeStaff_Orange || xNPC.enType == NPCCodex.NPCTypes.CombatPet_FireballFae || xNPC.enType == NPCCodex.NPCTypes.GhostShip_CaptainBonesHead ||
                    xNPC.enType == NPCCodex.NPCTypes.GhostShip_CaptainBonesHead_GhostVersion || xNPC.enType == NPCCodex.NPCTypes.Fae_Mesido)
                    lxOutput.Add(xNPC.xTransform);
            }

            foreach (ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xSpell.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud || xSpell.enType == SpellCodex.SpellTypes._Magic_Earth_SummonPlant)
                    lxOutput.Add(xSpell.xTransform);
            }

            return lxOutput;
        }

        // Attracts items to the nearest player
        public void GravitateItems()
        {
            foreach (Item itm in Program.game.dixItemList.Values)
            {
                // Falls back to the main character when no player is closer than 1000 units.
                PlayerView plrvNear = Program.game.xGameSessionData.xMainCharacter;
                float fDist = 1000;
                foreach (PlayerView plrv in Program.game.dixPlayers.Values)
                {
                    float fCurr = Vector2.Distance(plrv.xEntity.xTransform.v2Pos, itm.xTransform.v2Pos);
                    // The comparison is strict, so a tie keeps the player found first, and a
                    // player exactly 1000 units away is never chosen.
                    if (fCurr < fDist)
                    {
                        fDist = fCurr;
                        plrvNear = plrv;
                    }
                }

                itm.xForcedGravityToPlayer = plrvNear;
                itm.bTakeAble = true;
                // Values of 100 or more are left unchanged, so those items keep their setting even
                // while being pulled toward a player.
                if (itm.iDenyGravity < 100) itm.iDenyGravity = 0;
            }
        }
        /// <summary>
        /// Replaces every zoning field of the current level with one 52 by 6 strip. With
        /// StartRoomOffset at (0, 0), the strip spans X 370 to 422 and Y 801 to 807, and it leads
        /// to EvergrindFields_Ruins through entry 1. The int casts truncate fractional offsets.
        /// </summary>
        public void SpawnBottomEntrance()
        {
            Program.game.xLevelMaster.xCurrentLevel.lxZoningFields.Clear();
            Program.game.xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle((int)(StartRoomOffset.X + 370), (int)(StartRoomOffset.Y + 801),
                                                                                                           52, 6), Level.ZoneEnum.EvergrindFields_Ruins, 1));
        }
        /// <summary>
        /// Clears all zoning fields, not only the one SpawnBottomEntrance adds, so any other exits
        /// of the level are removed as well.
        /// </summary>
        public void DisableBottomEntrance()
        {
            Program.game.xLevelMaster.xCurrentLevel.lxZoningFields.Clear();
        }
    }
}
