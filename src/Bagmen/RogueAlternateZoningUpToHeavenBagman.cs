/*
 * Runs a light-beam sequence driven by instructions that set a state, with Update advancing a
 * shared tick counter through that state. Instruction 0 waits 60 ticks, spawns a beam and a ground
 * light spot at v2LightBeamMid, plays a sound 80 ticks later, and adds a ground flag trigger under
 * the beam at 120. Instruction 2 spawns the same pair jumped to frame 10, with the trigger added
 * at once. Instruction 1 lifts up to four players' sprites over 80 ticks, then clears the cutscene
 * master's bBreak. Each instruction and each state change resets iCounter to 0.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using SoG;

namespace Bagmen
{
    public class RogueAlternateZoningUpToHeavenBagman : Bagman
    {
        /// <summary>
        /// Values used: 0 idle, -1 waiting to spawn the beam, 1 beam shown and waiting for sound
        /// and trigger, 2 lifting players.
        /// </summary>
        int iState;
        /// <summary>
        /// Incremented before any state check, so the first Update after a reset sees 1 and a check
        /// for N fires N ticks after the reset.
        /// </summary>
        int iCounter;

        /// <summary>
        /// Centre for the beam, the ground spot and the trigger box.
        /// </summary>
        public Vector2 v2LightBeamMid;

        public SortedAnimated xLightBeam;
        public SortedAnimated xLightOnGround;

        public override void OnAdd()
        {
            // Loads both textures when the bagman is added, ahead of the Load calls that later
            // build the animations.
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/Roof/LightBeam");
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/Roof/LightSpot");
        }

        public override void Update()
        {
            iCounter++;

            // Counted from the tick the beam and spot were spawned in state -1.
            if (iState == 1)
            {
                if (iCounter == 80)
                {
                    CAS.SoundSystem.PlayInterfaceCue("LightbeamAppear");
                }

                if (iCounter == 120)
                {
                    // The trigger is only added when no replay is playing.
                    if (CAS.PlayingReplay == null)
                    {
                        // The box is 54 by 18, centred on v2LightBeamMid; for a mid of (300, 200)
                        // it is the rectangle (273, 191, 54, 18).
                        GroundFlagTrigger xTrigger = new GroundFlagTrigger((FlagCodex.FlagID)22062, new BoxCollider(new Rectangle((int)(v2LightBeamMid.X - 27f), (int)(v2LightBeamMid.Y - 9f), 54, 18)), new List<Collider>(), true);
                        xTrigger.bCheckVsPlayers = true;
                        xTrigger.bGatherFriends = true;
                        Program.game.xLevelMaster.lxSceneTriggers.Add(xTrigger);
                    }

                    // Returning to idle stops further counting from doing anything.
                    iState = 0;
                    iCounter = 0;
                    return;
                }
            }
            else if (iState == 2)
            {
                // One more player joins every 8 ticks, capped at four; at tick 20 this is 20 / 8 =
                // 2, and from tick 32 on it is 4.
                int iNumToRemove = Math.Min(4, iCounter / 8);

                List<PlayerView> lxPlayers = Program.game._Players_GetPlayersSortedByNumber();
                // Also bounded by the player count, so fewer players than iNumToRemove is fine.
                for (int i = 0; i < iNumToRemove && i < lxPlayers.Count; i++)
                {
                    // Create visual effect.
                    Program.game._EffectMaster_AddEffect(
                        new VFX_GenericGhostImage(lxPlayers[i].xEntity.xTransform.v2Pos, lxPlayers[i].xEntity.xRenderComponent,
                        Color.White, 0.03f,
                        0.34f,
                        -0.01f));

                    // The -12 accumulates every tick, so player i keeps rising from tick 8 * (i +
                    // 1) until the state ends; by tick 80 the first player is 73 ticks up, 876
                    // units.
                    lxPlayers[i].xEntity.xRenderComponent.v2OffsetRenderPos.Y -= 12.0f;
                }

                // The render offsets are left as they are when the state ends.
                if (iCounter == 80)
                {
                    Program.game.xCutsceneMaster.bBreak = false;
                    iState = 0;
                    iCounter = 0;
                    return;
                }
            }
            else if (iState == -1)
            {
                // After 60 ticks of waiting, the beam and spot are spawned and the state moves to
                // 1, restarting the count for the sound and trigger.
                if (iCounter == 120 - 60)
                {
                    iState = 1;
                    iCounter = 0;

                    Dictionary<ushort, Animation> dxLightBeamAnimDict = new Dictionary<ushort, Animation>();
                    // Its instruction freezes the beam at frame 6 for 60, and Clamp holds the end
                    // of the animation.
                    dxLightBeamAnimDict.Add(0, new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/Roof/LightBeam"),
                        new Vector2(71, 212), 4, 10, 111, 229, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 6f), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 60f))));

                    SortedAnimated xLightBeam = SortedAnimated.CreateChameleon(v2LightBeamMid,
                        0, dxLightBeamAnimDict);

                    // Without this the beam would be destroyed when its animation ends instead of
                    // staying.
                    xLightBeam.bDestroyAtEnd = false;

                    Program.game._EffectMaster_AddEffect(xLightBeam);

                    // The beam is given a virtual height of 120.
                    xLightBeam.xRenderComponent.fVirtualHeight = 120f;

                    dxLightBeamAnimDict = new Dictionary<ushort, Animation>();
                    dxLightBeamAnimDict.Add(0, new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/Roof/LightSpot"),
                        new Vector2(40, 17), 4, 10, 80, 34, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 6f), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 60f))));

                    SortedAnimated xLightOnGround = SortedAnimated.CreateChameleon(v2LightBeamMid,
                        0, dxLightBeamAnimDict);

                    // The ground spot is drawn at 35% alpha.
                    xLightOnGround.xRenderComponent.fAlpha = 0.35f;
                    xLightOnGround.bDestroyAtEnd = false;

                    Program.game._EffectMaster_AddEffect(xLightOnGround);

                    // Moves the spot's render component out of its current registration into the
                    // render master's below-sorted one; this comes after AddEffect so the
                    // below-sorted registration is the one that stands.
                    xLightOnGround.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterBelowSorted(xLightOnGround.xRenderComponent);
                }
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Used to trigger the exit cutscene.
            if (byInstructionID == 0)
            {
                // Starts the 60-tick countdown in state -1.
                iState = -1;
                iCounter = 0;
            }
            else if (byInstructionID == 1)
            {
                // Starts lifting players in state 2.
                iState = 2;
                iCounter = 0;
            }
            else if (byInstructionID == 2)
            {
                // Builds the same beam and spot as state -1, but each animation goes to frame 10
                // at start, the sound is not played, and iState is left unchanged.
                Dictionary<ushort, Animation> dxLightBeamAnimDict = new Dictionary<ushort, Animation>();
                dxLightBeamAnimDict.Add(0, new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/Roof/LightBeam"),
                    new Vector2(71, 212), 4, 10, 111, 229, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 10))));

                SortedAnimated xLightBeam = SortedAnimated.CreateChameleon(v2LightBeamMid,
                    0, dxLightBeamAnimDict);

                xLightBeam.bDestroyAtEnd = false;

                Program.game._EffectMaster_AddEffect(xLightBeam);

                xLightBeam.xRenderComponent.fVirtualHeight = 120f;

                dxLightBeamAnimDict = new Dictionary<ushort, Animation>();
                dxLightBeamAnimDict.Add(0, new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/Roof/LightSpot"),
                    new Vector2(40, 17), 4, 10, 80, 34, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 10))));

                SortedAnimated xLightOnGround = SortedAnimated.CreateChameleon(v2LightBeamMid,
                    0, dxLightBeamAnimDict);

                xLightOnGround.xRenderComponent.fAlpha = 0.35f;
                xLightOnGround.bDestroyAtEnd = false;

                Program.game._EffectMaster_AddEffect(xLightOnGround);

                xLightOnGround.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterBelowSorted(xLightOnGround.xRenderComponent);

                // As in state 1, the trigger is skipped while a replay is playing.
                if (CAS.PlayingReplay == null)
                {
                    GroundFlagTrigger xTrigger = new GroundFlagTrigger((FlagCodex.FlagID)22062, new BoxCollider(new Rectangle((int)(v2LightBeamMid.X - 27f), (int)(v2LightBeamMid.Y - 9f), 54, 18)), new List<Collider>(), true);
                    xTrigger.bCheckVsPlayers = true;
                    xTrigger.bGatherFriends = true;
                    Program.game.xLevelMaster.lxSceneTriggers.Add(xTrigger);
                }
            }
        }
    }
}
