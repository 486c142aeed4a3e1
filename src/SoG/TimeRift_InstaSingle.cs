/*
 * A single-player time rift that flips only the local player between the two copies 10000 units
 * apart on Y, with no cutscene, network move or group gathering. Update animates a distorted
 * render component as it opens, pulses and closes. It fires Trigger when the local player, in
 * light shift, stands within 5 units on a matching collider layer. Before the move it pauses light
 * shift and forces the phase shift plate of the destination time. Trigger swaps the bag's
 * colliders, menu art and music and starts a short pixelation transition with instant fade mix.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class TimeRift_InstaSingle : DynamicEnvironment
    {
        private int iCounter;

        public bool bActive = true;

        public string sID = "";

        /// <summary>
        /// Render component that draws the rift's distortion. SetInfo creates it flat (X scale 0.1,
        /// Y scale 0, alpha 0), and Update grows it.
        /// </summary>
        public TeleportMosRC xDistortedRC;

        /// <summary>
        /// Plate forced onto the local player when leaving from below Y 10000, which is the move
        /// into past mode.
        /// </summary>
        public PhaseShiftPlate xOverridePlatePast;

        /// <summary>
        /// Plate forced onto the local player when returning from the upper copy.
        /// </summary>
        public PhaseShiftPlate xOverridePlatePresent;

        public SortedAnimated xLightEffect;

        public List<StaticRenderComponent> lxLightMasters = new List<StaticRenderComponent>();

        /// <summary>
        /// While false, Update keeps opening the rift and watches for the local player.
        /// </summary>
        public bool bTriggered;

        private int iZoneCounter;

        private bool bClosing;

        private int iCloseCounter;

        public List<int> liSpawnedLights = new List<int>();

        /// <summary>
        /// Frames into the particle burst; 0 means none, and Update ends the burst at 53.
        /// </summary>
        private int iShineCounter;

        /// <summary>
        /// Same mask rule as the shared rift: 0 or less disables the check, otherwise the player's
        /// current collider layer must share a bit with it.
        /// </summary>
        public int iColliderLayer;

        /// <summary>
        /// Creates the distortion component at the rift's position with an offset of (50, 70). It
        /// also adds a light effect tied to the rift's transform, with its render offset increased
        /// by 26 on Y and alpha 0.6.
        /// </summary>
        public void SetInfo(string sID, float fVirtualHeight = -1)
        {
            this.sID = sID;

            xDistortedRC = new TeleportMosRC(RenderMaster.txNullTex, xTransform.v2Pos);
            xDistortedRC.v2Scale.X = 0.1f;
            xDistortedRC.v2Scale.Y = 0;
            xDistortedRC.fAlpha = 0;
            xDistortedRC.v2Offset = new Vector2(50, 70);

            xLightEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
                SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_TimeRiftLight, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xLightEffect.xRenderComponent.xTransform = xTransform;
            xLightEffect.xRenderComponent.v2OffsetRenderPos.Y += 26;
            xLightEffect.xRenderComponent.fAlpha = 0.6f;
        }

        /// <summary>
        /// Instruction 0 runs Trigger and 1 starts closing; other values are ignored.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                Trigger();
                return;
            }
            if (p_af[0] == 1)
            {
                bClosing = true;
                return;
            }
        }

        /// <summary>
        /// Starts closing here and sends instruction 1 so other machines close the rift too.
        /// </summary>
        public void Close()
        {
            bClosing = true;
            SendNetworkInstruction(1);
        }

        public override void Update()
        {
            // Closing shrinks the width by 0.1 per frame and marks the rift for destruction once
            // it reaches 0, about 10 frames from full width. Nothing else in Update runs
            // meanwhile.
            if (bClosing)
            {
                if (xDistortedRC.v2Scale.X > 0)
                {
                    xDistortedRC.v2Scale.X -= 0.1f;
                }
                if (xDistortedRC.v2Scale.X <= 0)
                {
                    bToBeDestroyed = true;
                }
                return;
            }

            if (!bTriggered)
            {
                // Opening: the height grows by 0.05 per frame up to 1, about 20 frames. Only after
                // that, and after frame 23, does the width grow by 0.1 per frame, clamped to 1.
                // Alpha rises by 0.1 per frame after frame 23 until it is no longer below 0.9.
                if (xDistortedRC.v2Scale.Y < 1)
                {
                    xDistortedRC.v2Scale.Y += 0.05f;
                }
                else if (xDistortedRC.v2Scale.X < 1 && iCounter > 23)
                {
                    xDistortedRC.v2Scale.X += 0.1f;
                }
                if (xDistortedRC.v2Scale.X > 1)
                {
                    xDistortedRC.v2Scale.X = 1;
                }
                if (iCounter > 23 && xDistortedRC.fAlpha < 0.9f)
                {
                    xDistortedRC.fAlpha += 0.1f;
                }
            }
            iCounter++;

            // Triangle wave with a 120-frame period: it rises from 0 to 1 over 60 frames, then
            // falls back. The distortion grade therefore swings between 0.05 and 0.15; at frame 30
            // it is 0.1.
            float fUpAndDown = (iCounter % 60) / 60f;
            if (iCounter % 120 >= 60)
            {
                fUpAndDown = 1 - (iCounter % 60) / 60f;
            }
            xDistortedRC.fDistortGrade = (fUpAndDown * 0.1f) + 0.05f;

            // The distortion offset, of length 0.2, turns a full circle every 300 frames, starting
            // from straight up (0, -1).
            float fLeftAndRight = (iCounter % 300) / 300f;

            Vector2 v2 = new Vector2(0, -1);
            xDistortedRC.v2DistortOffset = Utility.RotateDirectionVector(v2, MathHelper.TwoPi * fLeftAndRight) * 0.2f;

            // Same burst as the shared rift: every 4th frame spawns counter / 6 particles, their
            // scale is capped at 0.7, and the burst ends at 53.
            if (iShineCounter > 0)
            {
                iShineCounter++;

                Vector2 v2ShineOrigin = xTransform.v2Pos + new Vector2(0, -25);
                float fAlpha = (iShineCounter / 15f) * 0.7f;
                if (fAlpha > 0.7f)
                {
                    fAlpha = 0.7f;
                }

                if (iShineCounter % 4 == 0)
                {
                    for (int i = 0; i < iShineCounter / 6; i++)
                    {
                        Vector2 v2Base = Utility.RandomizeVector2Direction(Program.game.randomInVisual);
                        SortedAnimated.SortedAnimatedEffects xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_RiftSpawnParticles;
                        _Effect_MovingAnimated xFX = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2ShineOrigin - v2Base * 35, xEffect,
                            v2Base * 0.8f, 40, 6, 1, RenderMaster.SubRenderLayer.Unregistered));
                        xFX.fScaleMod = 0.975f;
                        xFX.xRenderComponent.fScale = fAlpha;
                    }
                }

                if (iShineCounter >= 53)
                {
                    iShineCounter = 0;
                }
            }

            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                return;
            }
            if (!bActive)
            {
                return;
            }

            PlayerView xView = CAS.LocalPlayer;
            if (!bTriggered)
            {
                // Fires only while the local player is in light shift, on a matching collider
                // layer and within 5 units of the rift.
                if (!xView.xEntity.InLightShift
                    || (iColliderLayer > 0 && ((iColliderLayer & xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) == 0))
                    || Vector2.Distance(xView.xEntity.xTransform.v2Pos, xTransform.v2Pos) > 5)
                {
                    return;
                }
                // Light shift is paused for 16 frames, and the destination's plate is forced
                // before the move: a player below Y 10000 gets the past plate.
                xView.xEntity.iLightShiftPause = 16;
                if (xView.xEntity.xTransform.v2Pos.Y < 10000)
                {
                    xView.xEntity.ForceChangePhaseShiftPlate(xOverridePlatePast);
                }
                else
                {
                    xView.xEntity.ForceChangePhaseShiftPlate(xOverridePlatePresent);
                }

                Trigger();
                // Clearing the flag at once lets the rift fire again on a later frame.
                bTriggered = false;
            }
        }

        /// <summary>
        /// Flips only the local player: from below Y 10000 it goes up 10000 into past mode, and
        /// from above it comes down 10000. At exactly 10000 the player is not moved and the switch
        /// counts as present. Each move plays the no-buildup warp cue and enters every partition
        /// that contains the new position.
        /// </summary>
        public void Trigger()
        {
            bool bPastMode = false;

            PlayerView xPV = CAS.LocalPlayer;
            
            if (xPV.xEntity.xTransform.v2Pos.Y < 10000)
            {
                xPV.xEntity.xTransform.v2Pos.Y += 10000;
                if (xPV == CAS.LocalPlayer)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("TimeWarpEffect_NoBuildup");
                    for (int i = 0; i < Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions.Count; i++)
                    {
                        if (Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i].recPhysicalArea.Contains(Utility.Vector2ToPoint(xPV.xEntity.xTransform.v2Pos)))
                        {
                            Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i].recPhysicalArea;
                            Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i]);
                        }
                    }
                }
                bPastMode = true;
            }
            else if (xPV.xEntity.xTransform.v2Pos.Y > 10000)
            {
                xPV.xEntity.xTransform.v2Pos.Y -= 10000;
                if (xPV == CAS.LocalPlayer)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("TimeWarpEffect_NoBuildup");
                    for (int i = 0; i < Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions.Count; i++)
                    {
                        if (Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i].recPhysicalArea.Contains(Utility.Vector2ToPoint(xPV.xEntity.xTransform.v2Pos)))
                        {
                            Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i].recPhysicalArea;
                            Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i]);
                        }
                    }
                }
            }

            // The bag, if present, only has its colliders swapped.
            Bagmen.TaiMing_TimeChangeBag xBag = Program.game._EntityMaster_GetBagmanOfType<Bagmen.TaiMing_TimeChangeBag>();
            if (xBag != null)
            {
                xBag.ChangeColliders(bPastMode);
            }

            // The crossfade direction follows the same rule in both modes; the menu art here loads
            // through Program.game.Content.
            if (bPastMode)
            {
                Program.game.xInGameMenu.txCharBackground = Program.game.Content.Load<Texture2D>("GUI/InGameMenu/CharBackground/bg12_taiming_past");
                if (Program.game.xSoundSystem.fMixTrackCrossfade <= 0)
                {
                    Program.game.xSoundSystem.iMixTrackFadeDirection = 1;
                }
                else
                {
                    Program.game.xSoundSystem.iMixTrackFadeDirection = -1;
                }
                Program.game.xSoundSystem.AdjustMusicToSpecificVolumeMod(1, 0.005f);
            }
            else
            {
                Program.game.xInGameMenu.txCharBackground = Program.game.Content.Load<Texture2D>("GUI/InGameMenu/CharBackground/bg12_taiming_present");
                if (Program.game.xSoundSystem.fMixTrackCrossfade <= 0)
                {
                    Program.game.xSoundSystem.iMixTrackFadeDirection = 1;
                }
                else
                {
                    Program.game.xSoundSystem.iMixTrackFadeDirection = -1;
                }
                Program.game.xSoundSystem.AdjustMusicToSpecificVolumeMod(1, 0.005f);
            }
                        
            // A much shorter transition than the shared rift's: rate 8 and blank 8, with instant
            // fade mix turned on.
            int iRate = 8;
            int iBlank = 8;
            Program.game.xRenderMaster.xPlayfieldPassTransition = new RenderMaster.PixelationTransition_TimeChange(10, iRate, iBlank, 10000, 0);
            (Program.game.xRenderMaster.xPlayfieldPassTransition as RenderMaster.PixelationTransition_TimeChange).bInstaFadeMix = true;
        }

        public override void OnDestroy() { }
    }
}
