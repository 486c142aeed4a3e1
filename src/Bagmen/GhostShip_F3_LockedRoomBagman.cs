/*
 * Runs a scripted cutscene in a locked room, built around the enemy xBones and the players.
 * OnInstruction receives numbered instructions that set state. Update then advances frame counters
 * once per call and fires each timed step: animations, a sound cue, a fade to black, camera shake,
 * a black-on-white silhouette flash with a moon overlay, and a flickering after-image effect.
 * Render draws that after-image effect, reading iRenderState and iRenderCounter, which Update
 * sets. Update, Render and OnInstruction all dereference xBones, so it has to be set before any of
 * them runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;
using Behaviours;

namespace Bagmen
{
    public class GhostShip_F3_LockedRoomBagman: Bagman
    {
        /// <summary>
        /// Counts Update calls since instruction 1 or 2 reset it to 0. Every timed step of the
        /// spell cast is keyed to a value of this counter.
        /// </summary>
        public int iBonesSpellCastCounter;

        /// <summary>
        /// 0 means idle, 1 runs the spell-cast timeline in Update, and 2 fades Bones' alpha in over
        /// 30 ticks.
        /// </summary>
        public int iBonesState;

        /// <summary>
        /// Animation ID waiting to be applied to Bones. Any nonzero value is applied by Update once
        /// the current animation shows frame 1, and is then cleared.
        /// </summary>
        public ushort iTurnBones;

        public Enemy xBones;

        /// <summary>
        /// Moon overlay; it is created only in OnAdd, and only when the cutscene flag is absent.
        /// </summary>
        public StaticRenderComponent rcMoon;

        /// <summary>
        /// Screen-sized rectangle that the timeline fades in, flashes white and fades out again.
        /// </summary>
        public RectangleRenderComponent rcBlackness;

        public DelegateRenderComponent rcDelegate;

        /// <summary>
        /// 0 turns the after-image effect off; 1 and 2 are the two intensities set by the timeline.
        /// The value also seeds the Random that Render uses.
        /// </summary>
        public int iRenderState;

        /// <summary>
        /// Ticks since iRenderState was set. Update returns iRenderState to 0 when this reaches 30.
        /// </summary>
        public int iRenderCounter;

        public override void OnAdd()
        {
            // When the cutscene flag is already set, none of the overlay components are created.
            if (!CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_F3_BonesCutscene))
            {
                // The position is captured from the camera once, at creation, so the moon stays
                // where the view was at that moment.
                this.rcMoon = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/moon_separate"), new TransformComponent(CAS.Camera.v2TopLeft+new Vector2(161, 34)));
                this.rcMoon.v2Offset = Vector2.Zero;
                // Kept invisible until the turn-white step sets alpha to 1.
                this.rcMoon.fAlpha = 0;
                this.rcMoon.fVirtualHeight = 2000;
                this.rcBlackness = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                this.rcBlackness.xTransform = new TransformComponent(CAS.Camera.v2TopLeft);
                // 2001 sits just above the moon's 2000, fixing the order between these two
                // overlays. Instruction 1 also lifts Bones and the players to 2000.
                this.rcBlackness.fVirtualHeight = 2001;
                this.rcBlackness.fAlpha = 0;

                // Render is wrapped in a delegate and registered once per OnAdd, so it is called
                // every frame even while iRenderState is 0.
                this.rcDelegate = new DelegateRenderComponent(this.Render);
                Program.game.xRenderMaster.RegisterAboveSorted(rcDelegate);
            }
        }

        public void Render(SpriteBatch spriteBatch)
        {
            if (this.iRenderState == 0)
            {
                return;
            }
            if (this.iRenderState > 0)
            {
                // Seeding with the state makes the sequence identical on every frame. Only the
                // number of values skipped below changes the look.
                Random rand = new Random(this.iRenderState);

                // Sets how many values of the sequence to skip, so the colours and offsets jump
                // every 4 - iRenderState ticks. Example: state 2 with counter 7 gives 7/2 = 3
                // skipped values. Only the values 1 and 2 are ever set here, so the divisor is
                // never zero.
                int numColorsToDodgeFromBefore = this.iRenderCounter/(4-this.iRenderState);
                for(int i = 0; i < numColorsToDodgeFromBefore; i++)
                {
                    rand.Next();
                }
                Color c = this.RandomColor(rand);
                // Overrides colour, alpha and offset for one extra draw, then restores them. The
                // offset is -10 to 9 pixels on each axis, since rand.Next(20) returns 0 to 19.
                float fSave = this.rcMoon.fAlpha;
                this.rcMoon.cColor = c;
                this.rcMoon.fAlpha = 0.5f;
                this.rcMoon.v2OffsetRenderPos = new Vector2(-10 + rand.Next(20), -10 + rand.Next(20));
                this.rcMoon.Render(spriteBatch);
                this.rcMoon.cColor = Color.White;
                this.rcMoon.fAlpha = fSave;
                this.rcMoon.v2OffsetRenderPos = Vector2.Zero;

                c = this.RandomColor(rand);
                fSave = this.xBones.xRenderComponent.fAlpha;
                this.xBones.xRenderComponent.cColor = c;
                this.xBones.xRenderComponent.fAlpha = 0.5f;
                this.xBones.xRenderComponent.v2OffsetRenderPos = new Vector2(-10 + rand.Next(20), -10 + rand.Next(20));
                this.xBones.xRenderComponent.Render(spriteBatch);
                // Colour is reset to black rather than to a saved value. This matches the
                // silhouette colour given at the turn-white step.
                this.xBones.xRenderComponent.cColor = Color.Black;
                this.xBones.xRenderComponent.fAlpha = fSave;
                this.xBones.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;

                foreach (PlayerView pv in Program.game.dixPlayers.Values)
                {
                    // Each player takes the next colours from the shared sequence, so the order of
                    // dixPlayers.Values decides which player gets which colour.
                    c = this.RandomColor(rand);
                    fSave = pv.xEntity.xRenderComponent.fAlpha;
                    pv.xEntity.xRenderComponent.cColor = c;
                    pv.xEntity.xRenderComponent.fAlpha = 0.5f;
                    pv.xEntity.xRenderComponent.v2OffsetRenderPos = new Vector2(-10 + rand.Next(20), -10 + rand.Next(20));
                    pv.xEntity.xRenderComponent.Render(spriteBatch);
                    pv.xEntity.xRenderComponent.cColor = Color.Black;
                    pv.xEntity.xRenderComponent.fAlpha = fSave;
                    pv.xEntity.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                }
            }
        }

        public Color RandomColor(Random rand)
        {
            // Uses exactly one draw from rand per call, so every call shifts the values seen by
            // later calls.
            int r = rand.Next(3);
            if (r == 0)
            {
                return Color.Red;
            }
            else if (r == 1)
            {
                return Color.Blue;
            }
            else
            {
                return Color.Green;
            }
        }

        public override void Update()
        {
            if (this.iTurnBones > 0)
            {
                // The queued turn waits until the current animation reaches rendered frame 1
                // before it is applied.
                if (this.xBones.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 1)
                {
                    (this.xBones.xBehaviour as CaptainBonesAI).SwitchAnimationInAll(this.iTurnBones, false);
                    this.iTurnBones = 0;
                }
            }
            if (this.iRenderState > 0)
            {
                // This runs before the Bones block. At tick 262 the first flicker therefore ends
                // at count 30, and the same call then starts state 2.
                this.iRenderCounter++;
                if (this.iRenderCounter == 30)
                {
                    this.iRenderState = 0;
                }
            }
            if (this.iBonesState > 0)
            {
                // The counter is incremented first, so the first Update after an instruction sees
                // the value 1.
                this.iBonesSpellCastCounter++;
                if (this.iBonesState == 2)
                {
                    // Alpha rises linearly: for example, counter 15 gives 0.5, and counter 30
                    // gives 1.
                    this.xBones.xRenderComponent.fAlpha = iBonesSpellCastCounter / 30f;
                    if (this.iBonesSpellCastCounter == 30)
                    {
                        this.iBonesState = 0;
                    }
                    return;
                }
                else if (this.iBonesState == 1)
                {
                    // Counter 5 starts the casting animation 6 and its sound. The cue is added to
                    // lxCuesToStopAtSkip so that skipping the cutscene also stops it.
                    if (this.iBonesSpellCastCounter == 5)
                    {
                        (this.xBones.xBehaviour as CaptainBonesAI).SwitchAnimationInAll(6, false);
                        (this.xBones.xBehaviour as CaptainBonesAI).UpdateHeadAndSword();
                        var cue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("CaptainBonesCastsCurse");
                    
                        Program.game.xCutsceneMaster.lxCuesToStopAtSkip.Add(cue);
                    }
                    const int iBlackStart = 40;
                    const int iBlackLength = 60;
                    if (this.iBonesSpellCastCounter == iBlackStart)
                    {
                        Program.game.xRenderMaster.RegisterSortedRenderComponent(this.rcBlackness);
                    }
                    // Blackness alpha goes from 0 at counter 40 to 1 at counter 100; counter 70
                    // gives 0.5.
                    if (this.iBonesSpellCastCounter >= iBlackStart && this.iBonesSpellCastCounter <= iBlackStart + iBlackLength)
                    {
                        int iSince = this.iBonesSpellCastCounter - iBlackStart;
                        this.rcBlackness.fAlpha = iSince / (float)iBlackLength;
                    }
                    const int iGrabSwordAt = 140;
                    // Between counters 100 and 140 the shake ramps from 0 to 30. At counter 120,
                    // 30 * 20 / 40 = 15.
                    if (this.iBonesSpellCastCounter >= iBlackStart+iBlackLength && this.iBonesSpellCastCounter <= iGrabSwordAt)
                    {
                        int iSince = this.iBonesSpellCastCounter -(iBlackStart + iBlackLength);
                        CAS.Camera.SetShake((int)(30 * (iSince / ((float)(iGrabSwordAt - (iBlackStart + iBlackLength))))));
                    }
                    if (this.iBonesSpellCastCounter == iGrabSwordAt)
                    {
                        (this.xBones.xBehaviour as CaptainBonesAI).SwitchAnimationInAll(8, false);
                        (this.xBones.xBehaviour as CaptainBonesAI).UpdateHeadAndSword();
                        Program.game.xSoundSystem.StopSong(20);
                    }
                    // Turn-white happens at counter 172. The black overlay becomes white, Bones
                    // with its weapon and head and every player become black, and the moon is
                    // shown and registered.
                    const int iTurnWhiteAt = iGrabSwordAt + 32;
                    if (this.iBonesSpellCastCounter == iTurnWhiteAt)
                    {
                        this.xBones.bAllowColorChange = true;
                        this.xBones.xRenderComponent.cColor = Color.Black;
                        (this.xBones.xBehaviour as CaptainBonesAI).xWeapon.cColor = Color.Black;
                        (this.xBones.xBehaviour as CaptainBonesAI).xHead.xRenderComponent.cColor = Color.Black;
                        this.rcMoon.fAlpha = 1;
                        foreach (PlayerView pv in Program.game.dixPlayers.Values)
                        {
                            pv.xEntity.xRenderComponent.cColor = Color.Black;
                        }
                        foreach (PlayerView pv in Program.game.dixPlayers.Values)
                        {
                            // IgnoreIfPlaying leaves players already in animation 5021 untouched.
                            pv.xEntity.xRenderComponent.SwitchAnimation(5021, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        this.rcBlackness.cColor = Color.White;
                        Program.game.xRenderMaster.RegisterSortedRenderComponent(this.rcMoon);
                    }
                    // Counter 176 ends the white flash after 4 ticks and starts the zoom effect.
                    // The control fields are set to the same values that are passed to Enter.
                    if (this.iBonesSpellCastCounter == iTurnWhiteAt + 4)
                    {
                        this.rcBlackness.cColor = Color.Black;
                        this.rcBlackness.fAlpha = 1;
                        Program.game.xRenderMaster.xCoolZoomControls.iFadeOutAt = 30;
                        Program.game.xRenderMaster.xCoolZoomControls.iDelayBetween = 5;
                        Program.game.xRenderMaster.xCoolZoomControls.iSurvivePerThing = 50;
                        Program.game.xRenderMaster.xCoolZoomControls.fScaleLength = 0.3f;
                        Program.game.xRenderMaster.xCoolZoomControls.fMaxAlpha = 0.1f;
                        Program.game.xRenderMaster.xCoolZoomControls.Enter(new Vector2(161 * 2, 99 * 2), 2, 5, 50, 2, 0.3f, 0.1f, 0);
                    }
                    // Counter 232 starts flicker state 1, counter 252 switches Bones to animation
                    // 400, and counter 262 starts flicker state 2.
                    const int iExplodeAt = iTurnWhiteAt + 60;
                    if (this.iBonesSpellCastCounter == iExplodeAt)
                    {
                        this.iRenderState = 1;
                        this.iRenderCounter = 0;
                    }
                    if (this.iBonesSpellCastCounter == iExplodeAt+20)
                    {
                        (this.xBones.xBehaviour as CaptainBonesAI).SwitchAnimationInAll(400, false);
                    }
                    const int iExplodeMore = iExplodeAt + 30;
                    if (this.iBonesSpellCastCounter == iExplodeMore)
                    {
                        this.iRenderState = 2;
                        this.iRenderCounter = 0;
                    }
                    // At counter 291 the screen is blacked out and the moon is hidden, one tick
                    // before the transition step.
                    if (this.iBonesSpellCastCounter == iExplodeMore+29)
                    {
                        this.rcBlackness.cColor = Color.Black;
                        this.rcBlackness.fAlpha = 1;
                        this.rcMoon.fAlpha = 0;
                    }
                    // Counter 292 is also when flicker state 2 reaches its 30-tick end. Here Bones
                    // is moved off to (-1000, 0), twilight mode ends for each player, the black
                    // overlay fades out, the players lerp back to white, and the camera shakes.
                    const int iPerformZoneTransition = iExplodeMore + 30;
                    if (this.iBonesSpellCastCounter == iPerformZoneTransition)
                    {
                        this.xBones.xTransform.v2Pos = new Vector2(-1000,0);
                        foreach (PlayerView pv in Program.game.dixPlayers.Values)
                        {
                            Program.game.ExitTwilightMode(pv);
                        }
                        Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(this.rcBlackness, 10, 1, 0), true);
                        foreach (PlayerView pv in Program.game.dixPlayers.Values)
                        {
                            Program.game._EntityMaster_AddWatcher(new LerpToColor(pv.xEntity.xRenderComponent, Color.White, 10, -1, true), true);
                        }
                        CAS.Camera.SetShake(35);
                    }
                    // Counter 312 is the last scheduled step. No step returns iBonesState from 1
                    // to 0, so the counter keeps rising with nothing further scheduled.
                    if (this.iBonesSpellCastCounter == iPerformZoneTransition + 20)
                    {
                        Program.game.xCutsceneMaster.bBreak = false;
                    }

                }
            }
        }

        /// <summary>
        /// Instructions 0 and 5 read afParams[0] as an animation ID, so they need at least one
        /// parameter. Instruction 10 does nothing.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                (this.xBones.xBehaviour as CaptainBonesAI).SwitchAnimationInAll((ushort)afParams[0], false);
                (this.xBones.xBehaviour as CaptainBonesAI).UpdateHeadAndSword();
            }
            else if (byInstructionID == 1)
            {
                // Starts the timeline. Bones and the players are raised to the overlays' 2000
                // band, and the weapon and head to 10000.
                this.iBonesState = 1;
                this.iBonesSpellCastCounter = 0;
                this.xBones.xRenderComponent.fVirtualHeight = 2000;
                (this.xBones.xBehaviour as CaptainBonesAI).xWeapon.fVirtualHeight = 10000;
                (this.xBones.xBehaviour as CaptainBonesAI).xHead.xRenderComponent.fVirtualHeight = 10000;
                foreach(PlayerView pv in Program.game.dixPlayers.Values)
                {
                    pv.xEntity.xRenderComponent.fVirtualHeight = 2000;
                }
            }
            else if (byInstructionID == 2)
            {
                this.iBonesState = 2;
                this.iBonesSpellCastCounter = 0;
            }
            else if (byInstructionID == 5)
            {
                // Only queued here; Update applies it at frame 1 of the current animation.
                this.iTurnBones = (ushort)afParams[0];
            }
            else if (byInstructionID == 10)
            {
            }
            else if (byInstructionID == 11)
            {
                // switch to mirrored darker version
                this.xBones.xTransform.v2Pos = new Vector2(-1000,0);
                // Instruction 11 moves Bones away, queues the song and puts the players back at
                // height 0. It then sets the mirror flag, blocks teleporting, and points the first
                // zoning field at spawn 0 of the mirrored room.
                Program.game.xSoundSystem.QueueSong("GhostShip");
                foreach(PlayerView pv in Program.game.dixPlayers.Values)
                {
                    pv.xEntity.xRenderComponent.fVirtualHeight = 0;
                }
                CAS.Flags.Add(FlagCodex.FlagID.GhostShip_F3_Mirror);
                // The reason string has to match the one that instruction 16 removes; otherwise
                // teleporting stays blocked.
                Program.game.xLevelMaster.AddTeleportDisableReason("spookington");
                Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[0].enZoneToLoad = Level.ZoneEnum.GhostShip_F3LockedRoomMirrored;
                Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[0].iTargetSpawnPoint = 0;
            }
            else if (byInstructionID == 16)
            {
                // switch spawnpoint
                Program.game.xGameSessionData.enSavePoint = SavePoint.SavePointID.GhostShip_F3;
                // Instruction 16 moves the save point, lifts the teleport block and resets every
                // player's move-speed modifier to 1.
                Program.game.xLevelMaster.RemoveTeleportDisableReason("spookington");
                foreach(PlayerView pv in Program.game.dixPlayers.Values)
                {
                    pv.xEntity.xBaseStats.fCurrentMoveSpeedMod = 1;
                }
            }
        }
    }
}
