/*
 * Runs the scripted side of a boss fight. Update moves the boss toward a fixed point, notices its
 * death and fades screen overlays. OnInstruction runs numbered cutscene steps that toggle a
 * bridge, add or remove overlays, drop loot, grant a skill and spawn effects. On death a
 * non-client rolls the loot list and a server sends it to clients, which rebuild it in
 * OnAdvancedNetworkMessage. Steps depend on each other: 3 and 4 start fades that Update advances,
 * 5 or 6 drops the loot once, and 9 needs the orb spawned by 5 or 6.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen {
    public class PhasemanBattleBagman : Bagman {
        public Enemy xPhaseman;

        public PhasemanBattleBagman(Enemy xPhaseman) 
            : base() {

            this.xPhaseman = xPhaseman;
        }

        public override void OnAdd() {
            // Spawns the floor-break object as a Gate at a fixed spot, already open, without
            // collision and on animation 2; steps 1 and 2 later close and reopen it.
            xBridge = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._MainStory_SkyTemple_FloorBreak1, new Vector2(977, 475)) as Gate;
            xBridge.Open();
            xBridge.DeActivateCollider();
            xBridge.xRenderComponent.SwitchAnimation(2);
        }

        /// <summary>
        /// Set by step 5. Switches Update from fading the white overlay in to fading it out.
        /// </summary>
        Boolean bFadeOutYo = false;
        /// <summary>
        /// Red tint overlay made by step 3; while non-null, Update raises its alpha up to 0.35.
        /// </summary>
        RenderComponent xColorOverlayRed = null;
        RenderComponent xColorOverlayWhite = null;

        /// <summary>
        /// Acts only as an on/off flag: step 0 sets it to 1, any value above 0 makes Update move
        /// the boss, and reaching the target resets it to 0.
        /// </summary>
        Int32 iTurnCounter = 0;
        /// <summary>
        /// Per-frame step of the boss move. X gains 0.6 each frame until it is no longer below 6,
        /// while Y stays -1, so the boss first drifts left and up, then swings right; from -6 that
        /// takes about 20 frames. The value is never reset.
        /// </summary>
        Vector2 v2CurMoveMos = new Vector2(-6, -1);

        /// <summary>
        /// Keeps the death handling in Update to a single run.
        /// </summary>
        Boolean bPhasemanDead = false;

        /// <summary>
        /// Loot entries with fixed IDs, items and throw directions. A non-client rolls them on
        /// death, and a client fills them from the server message, so every peer spawns the same
        /// drops.
        /// </summary>
        List<PreSeededLoot> lxLoot = new List<PreSeededLoot>();

        /// <summary>
        /// Frames spent at full white, counted before the boss itself starts to fade.
        /// </summary>
        Int32 iBeenWhiteCounter = 0;

        public Gate xBridge;

        public override void Update() {
            if (iTurnCounter > 0) {
                iTurnCounter++;

                // Snaps to the target once it is closer than one step, so the boss never
                // overshoots; the early return skips the rest of Update for that frame.
                if (Vector2.Distance(xPhaseman.xTransform.v2Pos, new Vector2(1018, 263)) < v2CurMoveMos.Length()) {
                    iTurnCounter = 0;
                    xPhaseman.xTransform.v2Pos = new Vector2(1018, 263);
                    return;
                } else {
                    if (v2CurMoveMos.X < 6) v2CurMoveMos.X += 0.6f;
                    xPhaseman.xTransform.v2Pos += v2CurMoveMos;
                    // The server-side position is kept equal to the local one so that network
                    // correction does not pull the boss back.
                    xPhaseman.xTransform.v2ServerPos = xPhaseman.xTransform.v2Pos;
                }
            }

            // Checked every frame, but the flag limits the work to the first frame with HP at or
            // below 0.
            if (!bPhasemanDead && xPhaseman.xBaseStats.iHP <= 0) {
                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_SkyTemple_PhaseManOutro));
                bPhasemanDead = true;

                // Only a non-client rolls the loot with the logic random source; a client waits
                // for the server's message instead.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
                    lxLoot = PreSeededLoot.GenerateListFromDropTable(xPhaseman.xEnemyDescription.lxLootTable, CAS.RandomInLogic, 100);

                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) {
                        OutMessage msgPhaseShifter = CreateMessage(true);
                        // Message layout: instruction byte 0, a one-byte count, then per entry the
                        // ID, the item as an int and the direction X and Y.
                        // OnAdvancedNetworkMessage reads the fields in this same order.
                        msgPhaseShifter.Write((byte)0);
                        msgPhaseShifter.Write((byte)lxLoot.Count);
                        for (Int32 i = 0; i < lxLoot.Count; i++) {
                            msgPhaseShifter.Write(lxLoot[i].iID);
                            msgPhaseShifter.Write((int)lxLoot[i].enItem);
                            msgPhaseShifter.Write(lxLoot[i].v2Direction.X);
                            msgPhaseShifter.Write(lxLoot[i].v2Direction.Y);
                        }

                        SendMessage(msgPhaseShifter);
                    }
                }
            }

            if (bFadeOutYo) {
                if (xColorOverlayWhite != null) {
                    if (xColorOverlayWhite.fAlpha > 0) {
                        // Fades out at 0.02 per frame. Once alpha drops below 0, the overlay is
                        // clamped, unregistered and nulled, which ends this branch.
                        xColorOverlayWhite.fAlpha -= 0.02f;
                        if (xColorOverlayWhite.fAlpha < 0) {
                            xColorOverlayWhite.fAlpha = 0;
                            Program.game.xRenderMaster.UnregisterRenderComponenent(xColorOverlayWhite);
                            xColorOverlayWhite = null;
                        }
                    }
                }
            } else {
                if (xColorOverlayWhite != null) {
                    // While the white overlay is up, the boss's hit effect is held at 0 on every
                    // frame.
                    xPhaseman.iHitEffect = 0;
                    if (xColorOverlayWhite.fAlpha < 1) {
                        // Fades in at 0.01 per frame, about 100 frames to full. In the same frames
                        // the boss is tinted black and its WhiteGrade shader value is raised in
                        // step.
                        xColorOverlayWhite.fAlpha += 0.01f;
                        if (xColorOverlayWhite.fAlpha > 1) xColorOverlayWhite.fAlpha = 1;

                        xPhaseman.iHitEffect = 0;
                        xPhaseman.xRenderComponent.cColor = Color.Black;
                        if (xPhaseman.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] < 1)
                            xPhaseman.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] += 0.01f;
                    } else {
                        // At full white the effect is cleared and black is reapplied. After more
                        // than 30 such frames the boss's own alpha falls by 0.02 per frame,
                        // reaching 0 after about 50 frames.
                        iBeenWhiteCounter++;
                        xPhaseman.xRenderComponent.ClearEffect();
                        xPhaseman.xRenderComponent.cColor = Color.Black;

                        if (iBeenWhiteCounter > 30)
                            if(xPhaseman.xRenderComponent.fAlpha > 0) {
                            xPhaseman.xRenderComponent.fAlpha -= 0.02f;
                            if (xPhaseman.xRenderComponent.fAlpha < 0) xPhaseman.xRenderComponent.fAlpha = 0;
                            }
                    }
                }
            }

            if (xColorOverlayRed != null) {
                // Rises by 0.01 per frame and stops at 0.35, about 35 frames after step 3.
                if (xColorOverlayRed.fAlpha < 0.35f) {
                    xColorOverlayRed.fAlpha += 0.01f;
                    if (xColorOverlayRed.fAlpha >= 0.35f)
                        xColorOverlayRed.fAlpha = 0.35f;
                }
            }
        }

        public override void OnAdvancedNetworkMessage(InMessage msg) {
            // Only instruction 0, the loot list, is handled here. It replaces any local list with
            // the server's entries.
            Byte byInstructionID = msg.ReadByte();
            if (byInstructionID == 0) {
                lxLoot = new List<PreSeededLoot>();
                Byte bynCount = msg.ReadByte();
                for (Int32 i = 0; i < bynCount; i++)
                    lxLoot.Add(new PreSeededLoot(msg.ReadUInt16(), (ItemCodex.ItemTypes)msg.ReadInt32(), new Vector2(msg.ReadSingle(), msg.ReadSingle())));
            }
        }

        /// <summary>
        /// Shared by steps 5 and 6 so that the loot and orb are spawned only once, whichever step
        /// runs first.
        /// </summary>
        Boolean bHasDroppedStuff = false;
        FlagTriggerItem xOrbMos;

        public override void OnInstruction(byte byInstructionID, params float[] afParams) {
            #region step0
            // Starts the boss move that Update carries out.
            if (byInstructionID == 0) { iTurnCounter = 1; }
            #endregion
            #region step1
            else if (byInstructionID == 1) {
                xBridge.Close();
            }
            #endregion
            #region step2
            else if (byInstructionID == 2) {
                xBridge.Open();
            }
            #endregion
            #region step3
            else if (byInstructionID == 3) {
                // The null check makes this step run once. The two named surfaces are taken out of
                // their current registration and put in the same below-sorted group as the red
                // overlay; step 6 moves them back to the sorted list.
                if (xColorOverlayRed == null) {
                    xColorOverlayRed = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Red);
                    xColorOverlayRed.fAlpha = 0.0f;
                    Program.game.xRenderMaster.RegisterBelowSorted(xColorOverlayRed);

                    RenderComponent xSurface6 = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign05] as StaticEnvironment).xRenderComponent;
                    Program.game.xRenderMaster.UnregisterRenderComponenent(xSurface6);
                    Program.game.xRenderMaster.RegisterBelowSorted(xSurface6);

                    RenderComponent xSurface5 = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06] as StaticEnvironment).xRenderComponent;
                    Program.game.xRenderMaster.UnregisterRenderComponenent(xSurface5);
                    Program.game.xRenderMaster.RegisterBelowSorted(xSurface5);
                }
            }
            #endregion
            #region step4
            else if (byInstructionID == 4) {
                // Closes the boss HP bar, starts the white overlay at alpha 0 and gives the boss
                // the FlashWhite effect with WhiteGrade 0. Update then raises both values.
                if (xColorOverlayWhite == null) {
                    ((xPhaseman as Boss).xHPRenderComponent as MiniBossHPRenderComponent).bForceClose = true;
                    xColorOverlayWhite = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.White);
                    xColorOverlayWhite.fAlpha = 0.0f;
                    Program.game.xRenderMaster.RegisterBelowSorted(xColorOverlayWhite);

                    xPhaseman.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 6);
                    xPhaseman.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0f;
                    xPhaseman.iHitEffect = 0;
                }
            }
            #endregion
            #region step5
            else if (byInstructionID == 5) {
                // Starts the white fade-out and removes the red overlay.
                bFadeOutYo = true;
                Program.game.xRenderMaster.UnregisterRenderComponenent(xColorOverlayRed);
                xColorOverlayRed = null;

                if (!bHasDroppedStuff) {
                    bHasDroppedStuff = true;
                    // Turns off the boss's own drop, so the only items that appear are the
                    // pre-seeded list. Each item spawns at the boss's position, height and
                    // collider layer and is thrown along its stored direction.
                    xPhaseman.bDropsAnyLoot = false;

                    for (Int32 i = 0; i < lxLoot.Count; i++) {
                        Program.game._EntityMaster_AddItem(lxLoot[i].iID, lxLoot[i].enItem, xPhaseman.xTransform.v2Pos, xPhaseman.xRenderComponent.fVirtualHeight, xPhaseman.xCollisionComponent.ibitCurrentColliderLayer, lxLoot[i].v2Direction);
                    }

                    // Spawns the orb at the boss's position, tied to the phase-shift flag; step 9
                    // later marks it for destruction.
                    xOrbMos = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._MainStory_SkyTemple_OrbOfMos, xPhaseman.xTransform.v2Pos) as FlagTriggerItem;
                    xOrbMos.SetInfo(FlagCodex.FlagID._MainStory_FlyingTemple_PhaseShiftObtained, 0);
                }
            }
            #endregion
            #region step6
            else if (byInstructionID == 6) {
                (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] as PhaseShiftPlate).xRenderComponent.SwitchAnimation(8);

                //reset the color of the surround stuff
                Program.game.xRenderMaster.UnregisterRenderComponenent(xColorOverlayWhite);
                // Removes both overlays and puts the two surfaces back in the sorted list, undoing
                // step 3.
                Program.game.xRenderMaster.UnregisterRenderComponenent(xColorOverlayRed);

                RenderComponent xSurface6 = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign05] as StaticEnvironment).xRenderComponent;
                Program.game.xRenderMaster.UnregisterRenderComponenent(xSurface6);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xSurface6);

                RenderComponent xSurface5 = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06] as StaticEnvironment).xRenderComponent;
                Program.game.xRenderMaster.UnregisterRenderComponenent(xSurface5);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xSurface5);

                foreach (PlayerView pv in Program.game.dixPlayers.Values) {
                    // Revives every player who is dead at this point in the cutscene.
                    if (pv.xViewStats.bIsDead) Program.game._Player_CombatRevivePlayer(pv);
                }
                // Same drop as step 5. It runs here only if step 5 has not already done it.
                if (!bHasDroppedStuff) {
                    bHasDroppedStuff = true;
                    xPhaseman.bDropsAnyLoot = false;

                    for (Int32 i = 0; i < lxLoot.Count; i++) {
                        Program.game._EntityMaster_AddItem(lxLoot[i].iID, lxLoot[i].enItem, xPhaseman.xTransform.v2Pos, xPhaseman.xRenderComponent.fVirtualHeight, xPhaseman.xCollisionComponent.ibitCurrentColliderLayer, lxLoot[i].v2Direction);
                    }

                    xOrbMos = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._MainStory_SkyTemple_OrbOfMos, xPhaseman.xTransform.v2Pos) as FlagTriggerItem;
                    xOrbMos.SetInfo(FlagCodex.FlagID._MainStory_FlyingTemple_PhaseShiftObtained, 0);
                }
            }
            #endregion
            #region step7
            else if (byInstructionID == 7) {
                Program.game._Dialogue_EnterWorldDialogue("", true, "");
                // Opens a world dialogue and shows a popup for the gained PhaseShift skill.
                Program.game.xDialogueSystem.SetPopUpDialogue(new GotSkillRenderComponent("PhaseShift"));
            }
            #endregion
            #region step8
            else if (byInstructionID == 8) {
                Single fDist = 120f;
                Single fSpeed = 3;
                // Each effect starts 120 units out and moves 3 per frame, so it lasts 120 / 3 = 40
                // frames and ends exactly at the center.
                Single fTime = fDist / fSpeed;

                // The center sits 22 units above the local player's position.
                Vector2 v2Center = Program.game.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -22);

                // Each start point is the center minus the direction times the distance, and each
                // effect moves along that same direction. The effects in the four straight and
                // four diagonal directions therefore all close in on the center.
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center - new Vector2(0, 1) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, new Vector2(0, 1) * fSpeed, (Int32)fTime, 10, 1, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center - new Vector2(0, -1) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, new Vector2(0, -1) * fSpeed, (Int32)fTime, 10, 1, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center - new Vector2(1, 0) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, new Vector2(1, 0) * fSpeed, (Int32)fTime, 10, 1, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center - new Vector2(-1, 0) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, new Vector2(-1, 0) * fSpeed, (Int32)fTime, 10, 1, RenderMaster.SubRenderLayer.Unregistered));
                // Diagonals are normalized so that they too start 120 units out and arrive in the
                // same 40 frames.
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center - Vector2.Normalize(new Vector2(-0.5f, -0.5f)) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, Vector2.Normalize(new Vector2(-0.5f, -0.5f)) * fSpeed, (Int32)fTime, 10, 1, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center - Vector2.Normalize(new Vector2(0.5f, -0.5f)) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, Vector2.Normalize(new Vector2(0.5f, -0.5f)) * fSpeed, (Int32)fTime, 10, 1, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center - Vector2.Normalize(new Vector2(-0.5f, 0.5f)) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, Vector2.Normalize(new Vector2(-0.5f, 0.5f)) * fSpeed, (Int32)fTime, 10, 1, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center - Vector2.Normalize(new Vector2(0.5f, 0.5f)) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, Vector2.Normalize(new Vector2(0.5f, 0.5f)) * fSpeed, (Int32)fTime, 10, 1, RenderMaster.SubRenderLayer.Unregistered));
            }
            #endregion
            #region step9
            else if (byInstructionID == 9) {
                // Relies on xOrbMos having been set by step 5 or step 6.
                xOrbMos.bToBeDestroyed = true;
            }
            #endregion
        }
    }
}
