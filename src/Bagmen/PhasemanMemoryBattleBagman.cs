/*
 * Runs a scripted boss encounter around the enemy in xPhaseman. OnAdd places and closes a gate.
 * Update moves the boss back to a fixed point after instruction 0, starts the outro cutscene once
 * its HP reaches zero, and fades the red and white screen overlays. OnInstruction (ids 0 to 8)
 * opens or closes the gate, adds or removes overlays, moves two named level props between render
 * groups, drops loot once, revives dead players and opens a teleport field. Loot is rolled on the
 * host and sent to clients through OnAdvancedNetworkMessage, so it must arrive before instruction
 * 5 or 6 or nothing drops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;


namespace Bagmen
{
    public class PhasemanMemoryBattleBagman : Bagman
    {
        /// <summary>
        /// Boss enemy the script drives; Update and the instructions change its position, rendering
        /// and loot flag, and instruction 4 casts it to Boss.
        /// </summary>
        public Enemy xPhaseman;
        /// <summary>
        /// Set by instruction 5; it switches Update from fading the white overlay in to fading it
        /// out.
        /// </summary>
        bool bFadeOutYo = false;
        /// <summary>
        /// Latch so the outro cutscene and the loot roll happen only on the first frame HP is at or
        /// below zero.
        /// </summary>
        bool bPhasemanDead = false;
        /// <summary>
        /// Per-frame step of the return move. X starts at -6 and grows by 0.6 each frame up to 6,
        /// so the boss first drifts left and then swings right. The field is never reset, so a
        /// second move-back starts with the last step.
        /// </summary>
        Vector2 v2CurMoveMos = new Vector2(-6f, -1f);

        SoG.RenderComponent xColorOverlayRed;
        SoG.RenderComponent xColorOverlayWhite;

        /// <summary>
        /// Zero means idle. Instruction 0 sets it to 1, Update counts it up while moving and sets
        /// it back to 0 on arrival.
        /// </summary>
        int iTurnCounter = 0;
        /// <summary>
        /// Frames spent after the white overlay reached full alpha; the boss starts fading after
        /// 30.
        /// </summary>
        int iBeenWhiteCounter = 0;

        /// <summary>
        /// Empty until the host rolls it at death or a client receives it from the server.
        /// </summary>
        List<PreSeededLoot> lxLoot = new List<PreSeededLoot>();

        public Gate xBridge;

        /// <summary>
        /// Shared by instructions 5 and 6, so the loot spawns only once, whichever of them runs
        /// first.
        /// </summary>
        bool bHasDroppedStuff = false;

        public PhasemanMemoryBattleBagman(Enemy xPhaseman)
        {
            this.xPhaseman = xPhaseman;
        }

        public override void OnAdd()
        {

            //add the gate
            xBridge = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MemoryBattle_Gate, new Vector2(977, 475)) as Gate;
            xBridge.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            xBridge.Close();

        }

        public override void Update()
        {
            // Return movement runs only after instruction 0 has started it.
            if (iTurnCounter > 0)
            {
                iTurnCounter++;
                // The arrival threshold is the current step length, so the boss snaps onto the
                // target instead of stepping past it. The first step is about 6.08 long.
                if (Vector2.Distance(xPhaseman.xTransform.v2Pos, new Vector2(1018f, 263f)) < v2CurMoveMos.Length())
                {
                    iTurnCounter = 0;
                    xPhaseman.xTransform.v2Pos = new Vector2(1018f, 263f);
                    return;
                }
                else
                {
                    // The step goes -6, -5.4 and so on, reaching 6 after about 20 frames.
                    if (v2CurMoveMos.X < 6f)
                    {
                        v2CurMoveMos.X += .6f;
                    }

                    xPhaseman.xTransform.v2Pos += v2CurMoveMos;
                    xPhaseman.xTransform.v2ServerPos = xPhaseman.xTransform.v2Pos;

                }
            }

            // Checked every frame; the flag keeps the cutscene and loot roll from repeating.
            if (bPhasemanDead == false && xPhaseman.xBaseStats.iHP <= 0)
            {
                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_SkyTemple_PhaseManOutro));
                bPhasemanDead = true;

                // Server and offline play roll the loot; clients wait for the loot message
                // instead.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {

                    this.lxLoot = PreSeededLoot.GenerateListFromDropTable(xPhaseman.xEnemyDescription.lxLootTable, CAS.RandomInLogic, 35);

                    //send the loot to clients.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        // Message layout: script id 0, item count as a byte, then each item's ID,
                        // item type as int, and direction X and Y. OnAdvancedNetworkMessage reads
                        // them back in this order.
                        OutMessage omToSend = CreateMessage(true);
                        omToSend.Write((byte)0);//Loot
                        omToSend.Write((byte)lxLoot.Count);
                        for (int i = 0; i < lxLoot.Count; i++)
                        {
                            omToSend.Write(lxLoot[i].iID);
                            omToSend.Write((int)lxLoot[i].enItem);
                            omToSend.Write(lxLoot[i].v2Direction.X);
                            omToSend.Write(lxLoot[i].v2Direction.Y);
                        }
                        SendMessage(omToSend);
                    }
                }
            }


            // Fading out lowers alpha by 0.02 a frame, about 50 frames from full. The overlay is
            // unregistered and dropped once alpha goes below zero.
            if (bFadeOutYo == true)
            {
                if (xColorOverlayWhite != null && xColorOverlayWhite.fAlpha > 0f)
                {
                    xColorOverlayWhite.fAlpha -= .02f;
                    if (xColorOverlayWhite.fAlpha < 0f)
                    {
                        xColorOverlayWhite.fAlpha = 0f;
                        Program.game.xRenderMaster.UnregisterRenderComponenent(xColorOverlayWhite);
                        xColorOverlayWhite = null;
                    }
                }
            }
            else
            {

                // The fade-in branch works only after instruction 4 has created the white overlay.
                if (xColorOverlayWhite != null)
                {

                    xPhaseman.iHitEffect = 0;


                    // Alpha and the boss's WhiteGrade shader value each rise by 0.01 a frame, so
                    // full white takes about 100 frames.
                    if (xColorOverlayWhite.fAlpha < 1f)
                    {
                        xColorOverlayWhite.fAlpha += .01f;
                        if (xColorOverlayWhite.fAlpha > 1f)
                        {
                            xColorOverlayWhite.fAlpha = 1f;
                        }
                        xPhaseman.iHitEffect = 0;


                        xPhaseman.xRenderComponent.cColor = Color.Black;
                        if (xPhaseman.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] < 1f)
                        {
                            xPhaseman.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] += .01f;
                        }
                    }
                    else
                    {
                        // Once the screen is fully white, the flash effect is cleared. After 30
                        // more frames the boss's alpha drops by 0.02 a frame, leaving it invisible
                        // about 50 frames later.
                        iBeenWhiteCounter++;


                        xPhaseman.xRenderComponent.ClearEffect();

                        xPhaseman.xRenderComponent.cColor = Color.Black;


                        if (iBeenWhiteCounter > 30 && xPhaseman.xRenderComponent.fAlpha > 0f)
                        {
                            xPhaseman.xRenderComponent.fAlpha -= .02f;
                            if (xPhaseman.xRenderComponent.fAlpha < 0f)
                            {
                                xPhaseman.xRenderComponent.fAlpha = 0f;
                            }
                        }

                    }
                }

            }

            // The red overlay rises by 0.01 a frame and is clamped at 0.35, which takes about 35
            // frames.
            if (xColorOverlayRed != null && xColorOverlayRed.fAlpha < .35f)
            {
                xColorOverlayRed.fAlpha += .01f;
                if (xColorOverlayRed.fAlpha >= .35f)
                {
                    xColorOverlayRed.fAlpha = .35f;
                }
            }
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // Only script id 0, the loot list, is handled; other ids are read and ignored.
            byte byScriptID = msg.ReadByte();
            if (byScriptID == 0)//Loot
            {
                // The received list replaces any earlier one, with fields read in the order the
                // server wrote them.
                lxLoot = new List<PreSeededLoot>();
                byte byCount = msg.ReadByte();

                for (int i = 0; i < byCount; i++)
                {
                    lxLoot.Add(new PreSeededLoot(msg.ReadUInt16(), (ItemCodex.ItemTypes)msg.ReadInt32(),
                        new Vector2(msg.ReadSingle(), msg.ReadSingle())));
                }
            }
        }

        /// <summary>
        /// Dispatches scripted steps by id; ids outside 0 to 8 do nothing.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)//Move back
            {
                iTurnCounter = 1;
            }
            else if (byInstructionID == 1)//Close Bridge
            {
                xBridge.Close();
            }
            else if (byInstructionID == 2)//Open Bridge
            {
                xBridge.Open();
            }
            else if (byInstructionID == 3)//Add Red overlay and background
            {
                // The null check stops a repeated instruction 3 from stacking a second red
                // overlay.
                if (xColorOverlayRed == null)
                {
                    xColorOverlayRed = new OverlayRenderComponent(
                        new Rectangle(0, 0, 640, 360), Color.Red);
                    xColorOverlayRed.fAlpha = 0f;
                    Program.game.xRenderMaster.RegisterBelowSorted(xColorOverlayRed);

                    RenderComponent xRC;
                    // Both named props are moved into the below-sorted group that the overlay
                    // joined; instruction 6 moves them back to the normal sorted group.
                    xRC = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign05] as StaticEnvironment).xRenderComponent;
                    Program.game.xRenderMaster.UnregisterRenderComponenent(xRC);
                    Program.game.xRenderMaster.RegisterBelowSorted(xRC);

                    xRC = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06] as StaticEnvironment).xRenderComponent;
                    Program.game.xRenderMaster.UnregisterRenderComponenent(xRC);
                    Program.game.xRenderMaster.RegisterBelowSorted(xRC);


                }
            }
            else if (byInstructionID == 4)//Fade out/In Bagman
            {
                // The null check makes a repeated instruction 4 harmless. It closes the boss HP
                // bar and adds a white overlay at alpha 0 for Update to fade in. It also sets
                // FlashWhite with WhiteGrade at 0, which Update then raises.
                if (xColorOverlayWhite == null)
                {
                    ((xPhaseman as Boss).xHPRenderComponent as MiniBossHPRenderComponent).bForceClose = true;
                    xColorOverlayWhite = new OverlayRenderComponent(
                       new Rectangle(0, 0, 640, 360), Color.White);
                    xColorOverlayWhite.fAlpha = 0f;
                    Program.game.xRenderMaster.RegisterBelowSorted(xColorOverlayWhite);

                    xPhaseman.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 6);
                    xPhaseman.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0f;
                    xPhaseman.iHitEffect = 0;
                }
            }
            else if (byInstructionID == 5)
            {
                // Instruction 5 is the soft ending: the white overlay fades out, red is removed at
                // once, loot drops once, and the teleport opens every time this runs.
                bFadeOutYo = true;
                //Unregister Red
                Program.game.xRenderMaster.UnregisterRenderComponenent(xColorOverlayRed);
                xColorOverlayRed = null;

                //Drop Loot
                if (bHasDroppedStuff == false)
                {
                    bHasDroppedStuff = true;
                    xPhaseman.bDropsAnyLoot = false;
                    for (int i = 0; i < lxLoot.Count; i++)
                    {
                        // Each item spawns at the boss's position, height and collider layer, with
                        // the pre-rolled ID and direction.
                        Program.game._EntityMaster_AddItem(lxLoot[i].iID, lxLoot[i].enItem,
                            xPhaseman.xTransform.v2Pos, xPhaseman.xRenderComponent.fVirtualHeight,
                            xPhaseman.xCollisionComponent.ibitCurrentColliderLayer, lxLoot[i].v2Direction, true);
                    }
                }

                OpenTeleport();
            }
            else if (byInstructionID == 6)
            {
                // Instruction 6 is the hard ending: both overlays are unregistered at once without
                // fading, and the props go back to normal sorting.
                Program.game.xRenderMaster.UnregisterRenderComponenent(xColorOverlayWhite);
                Program.game.xRenderMaster.UnregisterRenderComponenent(xColorOverlayRed);

                RenderComponent xRC;
                xRC = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign05] as StaticEnvironment).xRenderComponent;
                Program.game.xRenderMaster.UnregisterRenderComponenent(xRC);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xRC);

                xRC = (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06] as StaticEnvironment).xRenderComponent;
                Program.game.xRenderMaster.UnregisterRenderComponenent(xRC);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xRC);

                // Every dead player is revived.
                foreach (PlayerView xPV in Program.game.dixPlayers.Values)
                {
                    if (xPV.xViewStats.bIsDead == true)
                    {
                        Program.game._Player_CombatRevivePlayer(xPV);
                    }
                }

                //Drop Loot
                if (bHasDroppedStuff == false)
                {
                    bHasDroppedStuff = true;
                    xPhaseman.bDropsAnyLoot = false;
                    for (int i = 0; i < lxLoot.Count; i++)
                    {
                        Program.game._EntityMaster_AddItem(lxLoot[i].iID, lxLoot[i].enItem,
                            xPhaseman.xTransform.v2Pos, xPhaseman.xRenderComponent.fVirtualHeight,
                            xPhaseman.xCollisionComponent.ibitCurrentColliderLayer, lxLoot[i].v2Direction, true);
                    }

                    // Unlike instruction 5, the teleport opens here only if this call dropped the
                    // loot.
                    OpenTeleport();
                }
            }
            else if (byInstructionID == 7)
            {
                // Enters a world dialogue with empty text, then shows the skill pop-up.
                Program.game._Dialogue_EnterWorldDialogue("", true, "");
                Program.game.xDialogueSystem.SetPopUpDialogue(new GotSkillRenderComponent("PhaseShift"));


            }
            else if (byInstructionID == 8)
            {
                // Eight orb effects start 120 units away in the four straight and four diagonal
                // directions. Each moves inward at 3 units a frame for 120/3 = 40 frames, so all
                // meet at the point 22 units above the local player.
                float fDist = 120f;

                float fSpeed = 3f;
                float fFrames = fDist / fSpeed;

                Vector2 v2Srt = Program.game.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -22f);
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Srt - new Vector2(0, 1f) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                    new Vector2(0, 1f) * fSpeed, (int)fFrames, 10, 1f, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Srt - new Vector2(0, -1f) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                    new Vector2(0, -1f) * fSpeed, (int)fFrames, 10, 1f, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Srt - new Vector2(1f, 0) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                    new Vector2(1f, 0) * fSpeed, (int)fFrames, 10, 1f, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Srt - new Vector2(-1f, 0) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                    new Vector2(-1f, 0) * fSpeed, (int)fFrames, 10, 1f, RenderMaster.SubRenderLayer.Unregistered));

                // The diagonals are normalized so they start at the same 120-unit distance as the
                // straight ones.
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Srt - Vector2.Normalize(new Vector2(-.5f, -.5f)) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                    Vector2.Normalize(new Vector2(-.5f, -.5f)) * fSpeed, (int)fFrames, 10, 1f, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Srt - Vector2.Normalize(new Vector2(.5f, -.5f)) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                    Vector2.Normalize(new Vector2(.5f, -.5f)) * fSpeed, (int)fFrames, 10, 1f, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Srt - Vector2.Normalize(new Vector2(-.5f, .5f)) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                    Vector2.Normalize(new Vector2(-.5f, .5f)) * fSpeed, (int)fFrames, 10, 1f, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Srt - Vector2.Normalize(new Vector2(.5f, .5f)) * fDist, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                    Vector2.Normalize(new Vector2(.5f, .5f)) * fSpeed, (int)fFrames, 10, 1f, RenderMaster.SubRenderLayer.Unregistered));
            }
        }

        public void OpenTeleport()
        {
            // If every player is within 50 units of (1014, 350), the field is placed 96 units
            // higher at (1014, 254); otherwise it goes at (1014, 350). With no players, it also
            // uses the upper spot.
            Vector2 v2SpawnPos = new Vector2(1014, 350);
            bool bDown = true;
            foreach(PlayerView pv in Program.game.dixPlayers.Values)
            {
                if(Vector2.Distance(pv.xEntity.xTransform.v2Pos,v2SpawnPos) > 50f)
                {
                    bDown = false;
                    break;
                }
            }

            if(bDown == true)
            {
              v2SpawnPos = new Vector2(1014, 254);
            }

            TeleportField xTF = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.CHQMainAtriumToMemIslands, v2SpawnPos) as TeleportField;
            xTF.SetInfo(Level.ZoneEnum.CollectorsHQ_MainHall, 2, new PlayerView());
            // Virtual height is set to 0 for the field's distortion render component.
            xTF.xDistortedRC.fVirtualHeight = 0f;
        }
    }
}
