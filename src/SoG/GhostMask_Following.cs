/*
 * Moves a ghost mask that wakes when the local player enters a rectangle on a matching collider
 * layer. Once awake it chases the player in twilight mode and otherwise circles at a distance.
 * Update's iState runs 0 asleep, 1 waking and 2 active, and the switch from 1 to 2 happens in
 * OnAnimationCallback. While chasing, each frame within 13 units raises iTouched, which zooms,
 * darkens and slows the player; at 50 it teleports the player to a hidden PhaseShiftPlate and
 * forces an exit from twilight. The mask shares GhostEye_Scanning.CurrentSeeingEye with scanning
 * eyes so only one holds the player at a time, and it dims their lights while it holds. SetInfo
 * must run first, since it creates the plate and eye light that Update uses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;

namespace SoG
{
    public class GhostMask_Following : DynamicEnvironment
    {
        public float fBaseVelocity = 2.5f;
        /// <summary>
        /// Reading gives base times multiplier; writing sets only the base, so the multiplier stays
        /// in effect. With the defaults 2.5 × 1, the mask moves 2.5 units per frame along a unit
        /// direction.
        /// </summary>
        public float fVelocity { get { return this.fBaseVelocity * this.fVelocityMultiplier; } set { this.fBaseVelocity = value; } }
        public float fVelocityIncreaseWhileAngry = 1.5f;
        public float fVelocityMultiplier = 1f;

        /// <summary>
        /// Starts at zero and is blended toward a target each frame, so the mask speeds up
        /// gradually from rest.
        /// </summary>
        public Vector2 v2Direction = Vector2.Zero;
        /// <summary>
        /// Empty turns off the follow-area check in state 2. Any other rectangle sends the mask
        /// back to sleep when the player leaves it.
        /// </summary>
        public Rectangle recOnlyFollowWhileHere = Rectangle.Empty;
        public int ibitOnlyFollowWhenPlayerIsOnThisLayer = int.MaxValue;
        /// <summary>
        /// All bits are set, so any nonzero player layer matches by default; the test is a bitwise
        /// AND with the player's current layer.
        /// </summary>
        public int ibitOnlyGetAngryWhenPlayerIsOnThisLayer = int.MaxValue;

        /// <summary>
        /// Where the player ends up when iTouched reaches 50, read through the plate created in
        /// SetInfo.
        /// </summary>
        public Vector2 v2PositionToTeleportTo;
        public int ibitColliderLayerToTeleportTo;

        /// <summary>
        /// Stores the wake rectangle and teleport target, then creates two helpers that Update
        /// relies on: an invisible plate at the teleport target and an eye light.
        /// </summary>
        public void SetInfo(Rectangle recWakeUpWhenPlayerIsHere, Vector2 v2PositionToTeleportTo, int ibitColliderLayerToTeleportTo)
        {
            this.recWakeUpWhenPlayerIsHere = recWakeUpWhenPlayerIsHere;
            this.v2PositionToTeleportTo = v2PositionToTeleportTo;
            this.ibitColliderLayerToTeleportTo = ibitColliderLayerToTeleportTo;

            // The plate is spawned at the teleport point on the given layer and hidden; Update
            // reads only its position.
            this.xFakePlate = (PhaseShiftPlate)(Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(
                DynamicEnvironmentCodex.ObjectTypes.PhaseShiftPlate, v2PositionToTeleportTo, 150f, ibitColliderLayerToTeleportTo));
            this.xFakePlate.xRenderComponent.fAlpha = 0f;
            this.xFakePlate.xRenderComponent.SwitchAnimation(2);

            this.xOnEyeLight = new DynamicLight();
            // Sharing this object's transform makes the light follow the mask with no per-frame
            // copying.
            this.xOnEyeLight.xRenderComponent.xTransform = this.xTransform;
            this.xOnEyeLight.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0,
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/MaskEye/Idle/Angry"),
                new Vector2(11, 39), 4, 8, 23, 47, 0, 0, 21, Animation.LoopSettings.Looping,
                Animation.CancelOptions.IgnoreIfPlaying, true, true));
            this.xOnEyeLight.xRenderComponent.v2OffsetRenderPos = new Vector2(0, 0);
            this.xOnEyeLight.enDestructionType = DynamicLight.DestructionType.Flash;
            this.xOnEyeLight.fFlicker = 0.3f;
            this.xOnEyeLight.iFlickerInterval = 60;
            // Starts invisible; Update raises it to 1 on lock-on and drops it back to 0 on
            // release.
            this.xOnEyeLight.SetAlpha(0f);
            Program.GetTheGame()._DynamicLight_CreateDynamicLight(xOnEyeLight);
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Only an instruction whose first value is 0 ends the waking state; other values are
            // ignored.
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                // The start trigger jumps to frame 23 of 30, so only the tail of the wake-up sheet
                // plays.
                Animation anim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/MaskEye/WakeUp/Down"),
                    new Vector2(32, 33), 4, 30, 65, 61, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 23f)));
                var effect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xTransform.v2Pos, anim));
                effect.xRenderComponent.fVirtualHeight = -4f;
                if (CAS.LocalPlayer.xEntity.bInTwilightMode)
                {
                    this.xRenderComponent.SwitchAnimation((ushort)AnimationStates.Angry_Idle);
                }
                else
                {
                    // The mask wakes angry only if the player is already in twilight; otherwise it
                    // stays in Sleeping until the chase branch switches it.
                    this.xRenderComponent.SwitchAnimation((ushort)AnimationStates.Sleeping);
                }
                this.iState = 2;
            }
        }

        /// <summary>
        /// 0 asleep, 1 waking and waiting for the callback, 2 active.
        /// </summary>
        public int iState;
        public int iCounter;
        /// <summary>
        /// Frames of lock-on. It rises by one per frame in range, and 44 and 50 trigger the blink
        /// and the teleport. It resets at once or decays when the player gets away.
        /// </summary>
        public int iTouched;
        /// <summary>
        /// Held so the spotted sound starts only once per lock-on and can be stopped on release.
        /// </summary>
        public SoundSystem.CueWrapper cueSpotted;
        public DynamicLight xOnEyeLight;

        public Rectangle recWakeUpWhenPlayerIsHere;
        public PhaseShiftPlate xFakePlate;

        public override void Update()
        {
            if (this.iState == 0)
            {
                Point t = Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos);
                // Wakes only when the player's position is inside the rectangle and the player's
                // layer shares a bit with the angry layer mask.
                if (this.recWakeUpWhenPlayerIsHere.Contains(t)
                    && (CAS.LocalPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer & this.ibitOnlyGetAngryWhenPlayerIsOnThisLayer) != 0)
                {
                    this.iCounter = 0;
                    this.iState = 1;
                    // Raw animation id 2 has no name in AnimationStates.
                    this.xRenderComponent.SwitchAnimation(2);
                }
            }
            else if (this.iState == 1)
            {
                // Only counts; OnAnimationCallback performs the move to state 2.
                this.iCounter++;
            }
            else if (this.iState == 2)
            {
                // Movement uses the previous frame's direction; the steering below takes effect on
                // the next frame.
                this.xTransform.v2Pos += this.v2Direction * this.fVelocity;

                PlayerEntity peCurrentPlayer = CAS.LocalPlayer.xEntity;
                // True when the player's layer shares no bit with the angry mask, which keeps the
                // chase branch from running.
                bool bAngryAndPlayerInSeetyZone = (CAS.LocalPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer & this.ibitOnlyGetAngryWhenPlayerIsOnThisLayer) == 0;
                // Leaving a non-empty follow area on a matching layer puts the mask back to sleep
                // in state 0 with animation 0, Sleeping.
                if (this.recOnlyFollowWhileHere != Rectangle.Empty
                    && !this.recOnlyFollowWhileHere.Contains(Utility.Vector2ToPoint(peCurrentPlayer.xTransform.v2Pos))
                    && (CAS.LocalPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer & this.ibitOnlyGetAngryWhenPlayerIsOnThisLayer) != 0)
                {
                    this.iState = 0;
                    this.xRenderComponent.SwitchAnimation(0);
                }
                else
                {
                    // Releases the shared claim once lock-on has fully ended, so another eye can
                    // take it.
                    if (this.iTouched == 0 && GhostEye_Scanning.CurrentSeeingEye == this)
                    {
                        GhostEye_Scanning.CurrentSeeingEye = null;
                    }
                    if (peCurrentPlayer.bInTwilightMode && !bAngryAndPlayerInSeetyZone)
                    {
                        if (this.xRenderComponent.iActiveAnimation == (ushort)AnimationStates.Sleeping)
                        {
                            this.xRenderComponent.SwitchAnimation((ushort)AnimationStates.Angry_Idle);
                        }
                        Vector2 v2Target = Vector2.Normalize(peCurrentPlayer.xTransform.v2Pos - this.xTransform.v2Pos);
                        float fDelta = 0.2f;
                        // Steering rate is (0.6 + 0.1·difficulty)·0.2, the share of the gap to the
                        // target direction closed per frame: 0.12 at difficulty 0 and 0.16 at
                        // difficulty 2.
                        this.v2Direction = Vector2.Lerp(this.v2Direction, v2Target, ((0.6f + CAS.DifficultySetting * 0.1f)) * fDelta);

                        //if player is close enough - signal
                        if (Vector2.Distance(this.xTransform.v2Pos, peCurrentPlayer.xTransform.v2Pos) <= 13f)
                        {
                            // Acts only if no eye has claimed the player or this mask already has;
                            // otherwise the lock-on count is zeroed.
                            if (GhostEye_Scanning.CurrentSeeingEye == null || GhostEye_Scanning.CurrentSeeingEye == this)
                            {
                                if (this.cueSpotted == null)
                                {
                                    this.cueSpotted = Program.game.xSoundSystem.PlayTrackableInterfaceCue("EyeSpotted");
                                }

                                // On the first frame of the claim, this mask is recorded and every
                                // scanning eye's light shrinks to 0.
                                if (GhostEye_Scanning.CurrentSeeingEye == null)
                                {
                                    GhostEye_Scanning.CurrentSeeingEye = this;
                                    foreach (DynamicEnvironment de in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                                    {
                                        if (de != this && de is GhostEye_Scanning)
                                        {
                                            (de as GhostEye_Scanning).xLight.SetScale(0f);
                                        }
                                    }
                                }
                                this.xRenderComponent.SwitchAnimation((ushort)AnimationStates.Angry_LockOn);
                                peCurrentPlayer.xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(4, 0f), false);
                                this.iTouched++;
                                CAS.Camera.SetShake(20);
                                this.xOnEyeLight.SetAlpha(1f);

                                // Zoom moves 5% of the gap toward 1.5 each frame, from 1.0 to
                                // 1.025 and then about 1.049, centered on the player's screen
                                // position.
                                Program.game.xRenderMaster.xZoomControls.fScale = MathHelper.Lerp(Program.game.xRenderMaster.xZoomControls.fScale, 1.5f, 0.05f);
                                Program.game.xRenderMaster.xZoomControls.v2ScreenPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos - CAS.Camera.v2TopLeft;

                                // Darkness moves 15% of the way toward black each frame.
                                Program.game.xLevelMaster.xCurrentLevel.cDark = Color.Lerp(Program.game.xLevelMaster.xCurrentLevel.cDark, new Color(0, 0, 0) * 1f, 0.15f);

                                // Six counts before the teleport, twilight transitions are blocked
                                // for 20 frames and a screen-wide blink starts.
                                if (this.iTouched == 44)
                                {
                                    CAS.LocalPlayer.xEntity.iBlockTwilightTransitionsFor = 20;
                                    Program.game._EntityMaster_AddWatcher(new ScreenWideEyeBlinkEffect(6, 10, 4), true);
                                }
                                if (this.iTouched == 50)
                                {
                                    // At 50 the player is moved to the plate, zoom is reset and
                                    // the twilight exit is forced. The block is cleared before
                                    // ExitTwilightMode and set to 14 after it, then the scanning
                                    // eyes' lights return.
                                    CAS.LocalPlayer.xEntity.xTransform.SetBoth(xFakePlate.xTransform.v2Pos);
                                    Program.game.xRenderMaster.xZoomControls.fScale = 1f;
                                    CAS.LocalPlayer.xEntity.iBlockTwilightTransitionsFor = 0;
                                    Program.game.ExitTwilightMode(CAS.LocalPlayer);
                                    CAS.LocalPlayer.xEntity.iBlockTwilightTransitionsFor = 14;
                                    foreach (DynamicEnvironment de in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                                    {
                                        if (de != this && de is GhostEye_Scanning)
                                        {
                                            (de as GhostEye_Scanning).xLight.SetScale(1f);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                this.iTouched = 0;
                            }
                        }
                        else
                        {
                            // Leaving the 13-unit range in twilight releases lock-on at once:
                            // sound, lights, animation, zoom and darkness all return within one
                            // frame.
                            if (this.iTouched > 0)
                            {
                                if (cueSpotted != null)
                                {
                                    cueSpotted.Stop();
                                    cueSpotted = null;
                                }
                                foreach (DynamicEnvironment de in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                                {
                                    if (de != this && de is GhostEye_Scanning)
                                    {
                                        (de as GhostEye_Scanning).xLight.SetScale(1f);
                                    }
                                }
                                if (this.xRenderComponent.iActiveAnimation == (ushort)AnimationStates.Angry_LockOn)
                                {
                                    this.xRenderComponent.SwitchAnimation((ushort)AnimationStates.Angry_Idle);
                                }
                                this.xOnEyeLight.SetAlpha(0f);
                                Program.game.xRenderMaster.xZoomControls.fScale = 1f;
                                // Darkness is rebuilt from the level's true darkness color scaled
                                // by its alpha.
                                Program.game.xLevelMaster.xCurrentLevel.cDark = Program.game.xLevelMaster.xCurrentLevel.cCurrentTrueDarknessColor * Program.game.xLevelMaster.xCurrentLevel.fCurrentTrueDarknessAlpha;
                            }
                            this.iTouched = 0;
                        }
                    }
                    else
                    {
                        // Outside twilight, or on a non-matching layer, lock-on decays by one
                        // count per frame instead of resetting.
                        if (this.iTouched > 0)
                        {
                            if (cueSpotted != null)
                            {
                                cueSpotted.Stop();
                                cueSpotted = null;
                            }
                            
                            this.iTouched--;

                            // Zoom drops 0.1 per frame and clamps at 1, going from 1.35 to 1.25,
                            // 1.15, 1.05 and then 1.
                            if (Program.game.xRenderMaster.xZoomControls.fScale > 1f)
                            {
                                Program.game.xRenderMaster.xZoomControls.fScale = Program.game.xRenderMaster.xZoomControls.fScale - 0.1f;
                                if (Program.game.xRenderMaster.xZoomControls.fScale <= 1f)
                                {
                                    Program.game.xRenderMaster.xZoomControls.fScale = 1f;
                                }
                            }
                            // Darkness eases 10% per frame back toward the true darkness.
                            Program.game.xLevelMaster.xCurrentLevel.cDark = Color.Lerp(Program.game.xLevelMaster.xCurrentLevel.cDark, Program.game.xLevelMaster.xCurrentLevel.cCurrentTrueDarknessColor * Program.game.xLevelMaster.xCurrentLevel.fCurrentTrueDarknessAlpha, 0.1f);

                            // Other eyes' lights return once two or fewer counts remain.
                            if (this.iTouched <= 2)
                            {
                                foreach (DynamicEnvironment de in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                                {
                                    if (de != this && de is GhostEye_Scanning)
                                    {
                                        (de as GhostEye_Scanning).xLight.SetScale(1f);
                                    }
                                }
                            }
                            // At 0 the remaining state snaps back, and a mask still in
                            // Angry_LockOn goes to Sleeping.
                            if (this.iTouched == 0)
                            {
                                if (this.xRenderComponent.iActiveAnimation == (ushort)AnimationStates.Angry_LockOn)
                                {
                                    this.xRenderComponent.SwitchAnimation((ushort)AnimationStates.Sleeping);
                                }
                                this.xOnEyeLight.SetAlpha(0f);
                                Program.game.xRenderMaster.xZoomControls.fScale = 1f;
                                Program.game.xLevelMaster.xCurrentLevel.cDark = Program.game.xLevelMaster.xCurrentLevel.cCurrentTrueDarknessColor * Program.game.xLevelMaster.xCurrentLevel.fCurrentTrueDarknessAlpha;
                            }
                        }

                        #region EFFECTS / INTENSIVE
                        // A faint particle is routed into the twilight mask list, the same way the
                        // scanning eye's particles are.
                        SortedAnimated svEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos + new Vector2(-14 + CAS.RandomInVisual.Next(33), -6 + CAS.RandomInVisual.Next(9)),
                                  SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        svEffect.xRenderComponent.fAlpha = 0.2f;
                        svEffect.xRenderComponent.fScale = 1.4f;
                        svEffect.xRenderComponent.Unregister();
                        Program.game.xEntityMaster.xTwilightControl.lxTwilightMaskRendercomps.Add(svEffect.xRenderComponent);
                        #endregion

                        // A calm mask drops from Angry_Idle to Sleeping while it circles.
                        if (this.xRenderComponent.iActiveAnimation == (ushort)AnimationStates.Angry_Idle)
                        {
                            this.xRenderComponent.SwitchAnimation((ushort)AnimationStates.Sleeping);
                        }
                        // Keeps about 90 units from the player, with a band from 80 to 100 where
                        // no distance correction is blended in.
                        const float fRangeToMaintain = 90f;
                        const float fRangeFromTarget = 10f;
                        float fDistance = Vector2.Distance(this.xTransform.v2Pos, peCurrentPlayer.xTransform.v2Pos);
                        Vector2 v2ToTarget = Utility.Normalize(peCurrentPlayer.xTransform.v2Pos - this.xTransform.v2Pos);
                        // A lerp at 0.9 is mostly the perpendicular: 0.1·toward +
                        // 0.9·perpendicular, about 0.91 long for unit inputs, so the mask circles
                        // just under full speed.
                        Vector2 v2Target = Vector2.Lerp(v2ToTarget, Utility.RotateDirectionVector(v2ToTarget, -MathHelper.PiOver2), .9f);
                        // Inside 80 units the target is pulled 20% toward straight away; beyond
                        // 100 units, 20% toward the player.
                        if(fDistance < fRangeToMaintain - fRangeFromTarget)
                        {
                            v2Target = Vector2.Lerp(v2Target, -v2ToTarget, 0.2f);
                        }
                        else if(fDistance > fRangeToMaintain + fRangeFromTarget)
                        {
                            v2Target = Vector2.Lerp(v2Target, v2ToTarget, 0.2f);
                        }

                        float fDelta = 0.2f;
                        this.v2Direction = Vector2.Lerp(this.v2Direction, v2Target, ((0.6f + CAS.DifficultySetting * 0.1f)) * fDelta);
                    }
                }

            }

        }

        /// <summary>
        /// Raw ids 0 and 2 are also passed directly in Update; id 2 has no name here.
        /// </summary>
        private enum AnimationStates:ushort { Sleeping = 0, Angry_Idle = 1, Angry_LockOn = 3}
    }
}
