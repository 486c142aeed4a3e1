/*
 * Drives a multi-phase boss fight through instructions and per-frame updates. The intro
 * instruction starts a walk that carries the boss toward a fixed point, and Update loads the outro
 * cutscene once HP first reaches zero. Phase 2 adds a red overlay that fades to 0.35 and
 * re-registers two named scenery objects below the sorted layer. A phase-3 hit adds a white
 * overlay that fades in while the boss is whitened and then faded out. Phase3Prep fades the white
 * away, while Restart restores the scenery layering and revives dead players; loot drops at most
 * once across both. Other instructions play orb reward sparkles and a skill pop-up.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    public class RoguelikePhasemanBattleBagman : Bagman
    {
        public SoG.Enemy xPhaseman;
        /// <summary>
        /// This becomes true at Phase3Prep, after which the white overlay fades out instead of in.
        /// </summary>
        bool bFadeOutYo;
        /// <summary>
        /// The overlay is null until StartP2 creates it, and Phase3Prep sets it back to null.
        /// </summary>
        SoG.RenderComponent xColorOverlayRed;
        SoG.RenderComponent xColorOverlayWhite;
        /// <summary>
        /// A value above 0 means the intro walk is running; 0 means the boss is not being moved
        /// here.
        /// </summary>
        int iTurnCounter;
        bool bPhasemanDead;
        /// <summary>
        /// This counts frames the white overlay has been fully opaque. The boss starts fading after
        /// 30 of them.
        /// </summary>
        int iBeenWhiteCounter;
        /// <summary>
        /// This is shared by Phase3Prep and Restart, so loot is dropped at most once between them.
        /// </summary>
        bool bHasDroppedStuff;
        /// <summary>
        /// KillDrop marks this item for destruction.
        /// </summary>
        SoG.FlagTriggerItem xOrbMos;
        /// <summary>
        /// This is the per-frame walk step. X grows by 0.6 each frame from -6 until it reaches
        /// about 6, so the boss first moves left, stops at about 10 frames and then heads right,
        /// while Y keeps it rising 1 unit per frame.
        /// </summary>
        Vector2 v2CurMoveMos = new Vector2(-6, -1f);

        public RoguelikePhasemanBattleBagman(SoG.Enemy xPhaseman)
        {
            this.xPhaseman = xPhaseman;
        }

        public override void OnAdd()
        {
        }

        public override void Update()
        {
            if (iTurnCounter > 0)
            {
                iTurnCounter++;

                // The arrival radius is the current step length, from about 6.08 down to 1 at the
                // turn, so the boss snaps to the point instead of overshooting. The return skips
                // the rest of this frame's Update.
                if (Vector2.Distance(xPhaseman.xTransform.v2Pos, new Vector2(1018, 263)) < v2CurMoveMos.Length())
                {
                    this.iTurnCounter = 0;
                    xPhaseman.xTransform.v2Pos = new Vector2(1018, 263);
                    return;
                }
                else
                {
                    if (v2CurMoveMos.X < 6)
                    {
                        v2CurMoveMos.X += 0.6f;
                    }
                }

                xPhaseman.xTransform.v2Pos += v2CurMoveMos;
                // The server position is kept equal to the local position after each step.
                xPhaseman.xTransform.v2ServerPos = xPhaseman.xTransform.v2Pos;
            }

            // bPhasemanDead ensures the outro cutscene is loaded only once.
            if (!bPhasemanDead && xPhaseman.xBaseStats.iHP <= 0)
            {
                SoG.Program.game.xCutsceneMaster.LoadCutscene(SoG.CutsceneLibrary.GetCutscene(SoG.CutsceneLibrary.CutsceneID._MainStory_SkyTemple_PhaseManOutro));

                bPhasemanDead = true;
            }

            if (bFadeOutYo)
            {
                if (xColorOverlayWhite != null)
                {
                    if (xColorOverlayWhite.fAlpha > 0)
                    {
                        // Fading out at 0.02 per frame takes about 50 frames from full opacity.
                        // Once it goes below 0, the overlay is unregistered and dropped.
                        xColorOverlayWhite.fAlpha -= 0.02f;
                        if (xColorOverlayWhite.fAlpha < 0)
                        {
                            xColorOverlayWhite.fAlpha = 0;
                            SoG.Program.game.xRenderMaster.UnregisterRenderComponenent(xColorOverlayWhite);
                            xColorOverlayWhite = null;
                        }
                    }
                }
            }
            else if (xColorOverlayWhite != null)
            {
                
                // The hit effect is zeroed on every frame of the white phase.
                xPhaseman.iHitEffect = 0;

                if (xColorOverlayWhite.fAlpha < 1)
                {
                    // Fading in at 0.01 per frame takes about 100 frames. Over the same frames
                    // WhiteGrade climbs by 0.01 toward 1 while the tint is held black.
                    xColorOverlayWhite.fAlpha += 0.01f;
                    if (xColorOverlayWhite.fAlpha > 1)
                    {
                        xColorOverlayWhite.fAlpha = 1;
                    }

                    xPhaseman.iHitEffect = 0;
                    xPhaseman.xRenderComponent.cColor = Color.Black;
                    if (xPhaseman.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] < 1)
                    {
                        xPhaseman.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = xPhaseman.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] + 0.01f;
                    }
                }
                else
                {
                    // Once the overlay is fully white, the shader effect is cleared each frame.
                    // After 30 frames the boss fades at 0.02 per frame, reaching 0 in about 50
                    // more.
                    iBeenWhiteCounter++;


                    xPhaseman.xRenderComponent.ClearEffect();
                    xPhaseman.xRenderComponent.cColor = Color.Black;
                    if (iBeenWhiteCounter > 30 && xPhaseman.xRenderComponent.fAlpha > 0)
                    {
                        xPhaseman.xRenderComponent.fAlpha -= 0.02f;
                        if (xPhaseman.xRenderComponent.fAlpha < 0)
                        {
                            xPhaseman.xRenderComponent.fAlpha = 0;
                        }
                    }
                }

            }

            if (xColorOverlayRed != null)
            {
                // The red overlay rises at 0.01 per frame and is capped at 0.35, about 35 frames.
                if (xColorOverlayRed.fAlpha < 0.35f)
                {
                    xColorOverlayRed.fAlpha += 0.01f;
                    if (xColorOverlayRed.fAlpha >= 0.35f)
                    {
                        xColorOverlayRed.fAlpha = 0.35f;
                    }
                }
            }
        } 


        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            switch((SoG.EnemyCodex.EnemyInstructionTypes)byInstructionID)
            {
                case SoG.EnemyCodex.EnemyInstructionTypes.Boss_Roguelike_Phaseman_Intro:
                {
                    // Any value above 0 starts the walk in Update.
                    this.iTurnCounter = 1;
                    break;
                }
                case SoG.EnemyCodex.EnemyInstructionTypes.Boss_Roguelike_Phaseman_ApproachStage2:
                {
                    break;
                }
                case SoG.EnemyCodex.EnemyInstructionTypes.Boss_Roguelike_Phaseman_GotHitp2:
                {
                    break;
                }
                case SoG.EnemyCodex.EnemyInstructionTypes.Boss_Roguelike_Phaseman_StartP2:
                {
                    // The null check makes the overlay and scenery changes happen only once, even
                    // if StartP2 arrives again.
                    if (xColorOverlayRed == null)
                    {
                        // The overlay covers a 640 by 360 rectangle and starts transparent so
                        // Update can fade it in.
                        xColorOverlayRed = new SoG.OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Red);
                        xColorOverlayRed.fAlpha = 0;
                        SoG.Program.game.xRenderMaster.RegisterBelowSorted(xColorOverlayRed);

                        SoG.RenderComponent xNew = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign05] as SoG.StaticEnvironment).xRenderComponent;

                        // Each scenery object is unregistered and then registered below the sorted
                        // layer, after the red overlay. Restart undoes this.
                        SoG.Program.game.xRenderMaster.UnregisterRenderComponenent(xNew);
                        SoG.Program.game.xRenderMaster.RegisterBelowSorted(xNew);

                        xNew = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign06] as SoG.StaticEnvironment).xRenderComponent;

                        SoG.Program.game.xRenderMaster.UnregisterRenderComponenent(xNew);
                        SoG.Program.game.xRenderMaster.RegisterBelowSorted(xNew);
                    }

                    // Phase2Prep is always forwarded to the bagman stored under key 1, even when
                    // the overlay already exists.
                    SoG.Program.game.xEntityMaster.dbyxBagmen[1].OnInstruction((byte)SoG.EnemyCodex.EnemyInstructionTypes.Boss_Roguelike_Phaseman_Phase2Prep);
                    break;
                }
                case SoG.EnemyCodex.EnemyInstructionTypes.Boss_Roguelike_Phaseman_GotHitp3:
                {
                    if (xColorOverlayWhite == null)
                    {
                        ((xPhaseman as SoG.Boss).xHPRenderComponent as SoG.MiniBossHPRenderComponent).bForceClose = true;
                        xColorOverlayWhite = new SoG.OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.White);
                        xColorOverlayWhite.fAlpha = 0;
                        SoG.Program.game.xRenderMaster.RegisterBelowSorted(xColorOverlayWhite);

                        // WhiteGrade starts at 0 and is raised by Update while the white overlay
                        // fades in.
                        xPhaseman.xRenderComponent.SetEffect(SoG.Program.game.dsxEffects["FlashWhite"], 6);
                        xPhaseman.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0;
                        xPhaseman.iHitEffect = 0;
                    }
                    break;
                }
                case SoG.EnemyCodex.EnemyInstructionTypes.Boss_Roguelike_Phaseman_Phase3Prep:
                {
                    this.bFadeOutYo = true;
                    // The red overlay is removed at once rather than faded.
                    SoG.Program.game.xRenderMaster.UnregisterRenderComponenent(xColorOverlayRed);
                    xColorOverlayRed = null;

                    if (!bHasDroppedStuff)
                    {
                        this.bHasDroppedStuff = true;
                        // Loot drops here, and the boss's loot flag is then cleared.
                        SoG.Program.game._Enemy_DropLoot(xPhaseman);
                        xPhaseman.bDropsAnyLoot = false;
                    }
                    break;
                }
                case SoG.EnemyCodex.EnemyInstructionTypes.Boss_Roguelike_Phaseman_Restart:
                {

                    // Both overlays are unregistered, and the two scenery objects return to normal
                    // sorted registration, reversing StartP2.
                    SoG.Program.game.xRenderMaster.UnregisterRenderComponenent(xColorOverlayWhite);
                    SoG.Program.game.xRenderMaster.UnregisterRenderComponenent(xColorOverlayRed);

                    SoG.RenderComponent xNew = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign05] as SoG.StaticEnvironment).xRenderComponent;

                    SoG.Program.game.xRenderMaster.UnregisterRenderComponenent(xNew);
                    SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(xNew);

                    xNew = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign06] as SoG.StaticEnvironment).xRenderComponent;

                    SoG.Program.game.xRenderMaster.UnregisterRenderComponenent(xNew);
                    SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(xNew);

                    foreach (SoG.PlayerView xPV in SoG.Program.game.dixPlayers.Values)
                    {
                        if (xPV.xViewStats.bIsDead)
                        {
                            // Every dead player is revived in combat.
                            SoG.Program.game._Player_CombatRevivePlayer(xPV);
                        }
                    }

                    if (!bHasDroppedStuff)
                    {
                        this.bHasDroppedStuff = true;
                        SoG.Program.game._Enemy_DropLoot(xPhaseman);
                        xPhaseman.bDropsAnyLoot = false;
                    }
                    break;
                }
                case SoG.EnemyCodex.EnemyInstructionTypes.Boss_Roguelike_Phaseman_ReviveDead:
                {
                    break;
                }
                case SoG.EnemyCodex.EnemyInstructionTypes.Boss_Roguelike_Phaseman_AfterOrbGet:
                {
                    SoG.Program.game._Dialogue_EnterWorldDialogue("", true, "");
                    SoG.Program.game.xDialogueSystem.SetPopUpDialogue(new SoG.GotSkillRenderComponent("PhaseShift"));
                    break;
                }
                case SoG.EnemyCodex.EnemyInstructionTypes.Boss_Roguelike_Phaseman_OrbGetSparkles:
                {
                    // Eight sparkles start 120 units out along the four axes and four diagonals.
                    // Each moves inward at 3 units per frame for 120/3 = 40 frames, so all meet at
                    // a point 22 units above the local player.
                    float distStraight = 120;
                    float speed = 3.0f;

                    float frames = distStraight / speed;

                    // The sparkles converge on the local player only.
                    Vector2 pos = SoG.Program.game.xLocalPlayer.xEntity.xTransform.v2Pos;

                    pos += new Vector2(0, -22);

                    SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(pos - new Vector2(0, 1) * distStraight,
                        SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                        new Vector2(0, 1) * speed, (int)frames, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                    SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(pos - new Vector2(0, -1) * distStraight,
                        SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                        new Vector2(0, -1) * speed, (int)frames, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                    SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(pos - new Vector2(1, 0) * distStraight,
                        SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                        new Vector2(1, 0) * speed, (int)frames, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                    SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(pos - new Vector2(-1, 0) * distStraight,
                        SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                        new Vector2(-1, 0) * speed, (int)frames, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));

                    SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(pos - Vector2.Normalize(new Vector2(-0.5f, -0.5f)) * distStraight,
                        SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                        Vector2.Normalize(new Vector2(-0.5f, -0.5f)) * speed, (int)frames, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                    SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(pos - Vector2.Normalize(new Vector2(0.5f, -0.5f)) * distStraight,
                        SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect,
                        Vector2.Normalize(new Vector2(0.5f, -0.5f)) * speed, (int)frames, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                    SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(pos - Vector2.Normalize(new Vector2(-0.5f, 0.5f)) * distStraight,
                        SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, 
                        Vector2.Normalize(new Vector2(-0.5f, 0.5f)) * speed, (int)frames, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                    SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(pos - Vector2.Normalize(new Vector2(0.5f, 0.5f)) * distStraight,
                        SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanOrbGetEffect, 
                        Vector2.Normalize(new Vector2(0.5f, 0.5f)) * speed, (int)frames, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                    break;
                }
                case SoG.EnemyCodex.EnemyInstructionTypes.Boss_Roguelike_Phaseman_KillDrop:
                {
                    xOrbMos.bToBeDestroyed = true;
                    break;
                }
            }
        }
    }
}
