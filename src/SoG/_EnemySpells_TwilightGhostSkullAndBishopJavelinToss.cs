/*
 * Two enemy projectile spells, each advanced one frame per Update call. The skull steers toward
 * v2TargetPos for up to 40 frames, then flies straight at a speed timed to arrive at
 * iTargetArriveTime. On arrival it switches to a hover animation, registers its attack phase and
 * may start a looping sound. While the local player is in twilight mode it fades near players and
 * other enemies. The javelin moves by a fixed velocity each frame, leaves ghost images and fades
 * its trail. On clients, ClientUpdate reuses Update, and UpdatePosition applies a transform push
 * only for the client role.
 */
using static SoG.NetworkHelperInterface;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

    namespace SoG{
    /// <summary>
    /// Skull projectile whose iState moves only forward: 0 while steering, 1 while flying straight,
    /// and 2 once it has arrived.
    /// </summary>
    public class _EnemySpells_TwilightGhostSkull : ISpellInstance{
        
        public float fFlyVelocity = 4;
        
        public float fBulletVelocity = 1;
        
        public Vector2 v2FlyDir;
        
        public Vector2 v2TargetPos;
        
        public Vector2 v2BulletDir;
        
        public int iCounter = 0;
        
        /// <summary>
        /// Frame count, measured on iCounter, by which the skull should reach v2TargetPos; it is
        /// read once, when steering ends.
        /// </summary>
        public int iTargetArriveTime;
        
        public bool bPlaySound = false;
        
        public SoundSystem.CueWrapper cueSkullLoop;
        
        public int iState = 0;
        
        public AttackPhase xAttackPhasePlayer;
        
        /// <summary>
        /// Extra updates still owed to this client; each ClientUpdate call pays back at most one.
        /// </summary>
        public int iClientDelayToCover;
        
        /// <summary>
        /// Re-entry guard so that the nested Update inside ClientUpdate cannot start another
        /// catch-up step.
        /// </summary>
        public bool bInDelayUpdate;
        
        public _EnemySpells_TwilightGhostSkull() {
        }
        
        public override void Init(InMessage msg, params float[] p_afInitFloats) {
        }
        
        public override void ClientUpdate() {
            this.Update();
            // With a debt of 3, the next three calls each run two logic steps and one extra render
            // step, so the skull catches up by three frames.
            if ((this.iClientDelayToCover > 0)) {
                if ((this.bInDelayUpdate == false)) {
                    this.bInDelayUpdate = true;
                    this.xRenderComponent.Update();
                    this.Update();
                    this.iClientDelayToCover = (this.iClientDelayToCover - 1);
                    this.bInDelayUpdate = false;
                }
            }
        }
        
        public override void Update() {
            if (this.bToBeDestroyed) {
                return;
            }
            if (((this.sTag != "double") 
                        && (this.iState == 0))) {
                this.sTag = "double";
                this.sTag = "";
            }
            // The counter increments before the state checks, so the first frame sees 1.
            this.iCounter = (this.iCounter + 1);
            if ((this.iState == 0)) {
                this.xTransform.v2Pos = (this.xTransform.v2Pos + (this.v2FlyDir * this.fFlyVelocity));
                // Each frame the direction moves 5% toward the line to the target, until it is
                // within 0.05 of that line or 40 frames have passed.
                if (((Vector2.Distance(this.v2FlyDir, Utility.Normalize((this.v2TargetPos - this.xTransform.v2Pos))) > 0.05f) 
                            && (this.iCounter < 40))) {
                    this.v2FlyDir = Vector2.Lerp(this.v2FlyDir, Utility.Normalize((this.v2TargetPos - this.xTransform.v2Pos)), 0.05f);
                }
                else {
                    this.v2FlyDir = Utility.Normalize((this.v2TargetPos - this.xTransform.v2Pos));
                    this.iState = 1;
                    // Speed is the remaining distance over the remaining frames. For example, 120
                    // units left at counter 30 with an arrive time of 60 gives 4 units per frame.
                    // A zero divisor yields infinity and a negative one yields a negative speed;
                    // both end state 1 on its first check.
                    this.fFlyVelocity = (Vector2.Distance(this.v2TargetPos, this.xTransform.v2Pos) / (this.iTargetArriveTime - this.iCounter));
                }
                // Animation 3 faces left and 0 faces right. State 2 maps these to 4 and 1
                // respectively.
                if ((this.v2FlyDir.X < 0)) {
                    this.xRenderComponent.SwitchAnimation(3);
                }
                else {
                    this.xRenderComponent.SwitchAnimation(0);
                }
                if (CAS.LocalPlayer.xEntity.bInTwilightMode) {
                    this.AdjustVisibility();
                }
                // A trail puff is spawned every third frame at the current position.
                if (((this.iCounter % 3) 
                            == 0)) {
                    Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/Skullwave/ProjectileTrail"), 
                            new Vector2(4f, 4f), 4, 6, 9, 9, 0, 0, 10, Animation.LoopSettings.Clamp, 
                            Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {
                            });
                    Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xTransform.v2Pos, xAnimation));
                }
            }
            else {
                if ((this.iState == 1)) {
                    if (CAS.LocalPlayer.xEntity.bInTwilightMode) {
                        this.AdjustVisibility();
                    }
                    // Arrival happens when the target is closer than one step, or when speed is
                    // not positive. The position is not snapped to the target.
                    if (((Vector2.Distance(this.xTransform.v2Pos, this.v2TargetPos) < this.fFlyVelocity) 
                                || (this.fFlyVelocity <= 0))) {
                        this.iState = 2;
                        this.xAttackPhasePlayer.RegisterCurrent();
                        // The counter restarts here, so the 600-frame lifetime in state 2 counts
                        // from arrival.
                        this.iCounter = 0;
                        if ((this.xRenderComponent.iActiveAnimation == 0)) {
                            this.xRenderComponent.SwitchAnimation(1);
                        }
                        else {
                            this.xRenderComponent.SwitchAnimation(4);
                        }
                        // Offsets the animation start by iID modulo 4, so skulls with different
                        // IDs begin in different phases.
                        this.xRenderComponent.fPassedTicks = (this.iID % 4);
                        if (CAS.LocalPlayer.xEntity.bInTwilightMode) {
                            this.xRenderComponent.fAlpha = 1f;
                        }
                        // The loop cue starts at most once per skull, and only when bPlaySound is
                        // set.
                        if ((this.bPlaySound 
                                    && (this.cueSkullLoop == null))) {
                            this.cueSkullLoop = Program.game.xSoundSystem.PlayTrackableInterfaceCue("SkeletonWizard_SkullWaveLoop");
                        }
                    }
                    else {
                        this.xTransform.v2Pos = (this.xTransform.v2Pos + (this.v2FlyDir * this.fFlyVelocity));
                    }
                    if (((this.iCounter % 3) 
                                == 0)) {
                        Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/Skullwave/ProjectileTrail"), 
                                new Vector2(4f, 4f), 4, 6, 9, 9, 0, 0, 10, Animation.LoopSettings.Clamp, 
                                Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {
                                });
                        Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xTransform.v2Pos, xAnimation));
                    }
                }
                else {
                    if ((this.iState == 2)) {
                        // The skull drifts along v2BulletDir only while render animation 2 is
                        // active.
                        if ((this.xRenderComponent.iActiveAnimation == 2)) {
                            this.xTransform.v2Pos = (this.xTransform.v2Pos + (this.v2BulletDir * this.fBulletVelocity));
                        }
                        if ((this.bPlaySound 
                                    && (this.cueSkullLoop != null))) {
                            // The loop stops once the skull is 20 units below the bottom of the
                            // camera view.
                            if (((this.xTransform.v2Pos.Y >= (CAS.Camera.recViewRec.Bottom + 20)) 
                                        && (this.cueSkullLoop != null))) {
                                this.cueSkullLoop.Stop();
                                this.cueSkullLoop = null;
                            }
                        }
                        if ((this.iCounter > 600)) {
                            this.bToBeDestroyed = true;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Pushes the transform only on clients; the other roles return without moving it.
        /// </summary>
        public override void UpdatePosition() {
            if ((Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)) {
                return;
            }
            this.xTransform.DoPush(1f);
        }
        
        /// <summary>
        /// Alpha resets to 1 and then takes the lowest value from anything within 75 units. For
        /// players the factor is squared: at 37.5 units, 0.25 × 0.9 + 0.1 gives 0.325. Enemies use
        /// a linear factor, giving 0.55 at the same distance. The minimum is 0.1 at distance 0.
        /// </summary>
        public void AdjustVisibility() {
            this.xRenderComponent.fAlpha = 1f;
            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values) {
                float fDist = Vector2.Distance(xPlayer.xEntity.xTransform.v2Pos, this.xTransform.v2Pos);
                if ((fDist < 75f)) {
                    float fFactor = (fDist / 75f);
                    fFactor = (fFactor * fFactor);
                    float fNewTargetAlpha = ((fFactor * 0.9f) 
                                + 0.1f);
                    if ((fNewTargetAlpha < this.xRenderComponent.fAlpha)) {
                        this.xRenderComponent.fAlpha = fNewTargetAlpha;
                    }
                }
            }
            foreach (Enemy xEnemy in Program.game.dixEnemyList.Values) {
                // The spell's own owner does not fade the skull.
                if ((xEnemy != this.xSpellOwner)) {
                    float fDist = Vector2.Distance(xEnemy.xTransform.v2Pos, this.xTransform.v2Pos);
                    if ((fDist < 75f)) {
                        float fFactor = (fDist / 75f);
                        float fNewTargetAlpha = ((fFactor * 0.9f) 
                                    + 0.1f);
                        if ((fNewTargetAlpha < this.xRenderComponent.fAlpha)) {
                            this.xRenderComponent.fAlpha = fNewTargetAlpha;
                        }
                    }
                }
            }
        }
        
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {
            if ((xBaseStats != null)) {
                this.bDidHitMonster = true;
            }
        }
        
        /// <summary>
        /// Releases the attack phase and the sound cue, and removes the render component from the
        /// twilight control before the base cleanup runs.
        /// </summary>
        public override void OnDestroy() {
            if ((this.xAttackPhasePlayer != null)) {
                this.xAttackPhasePlayer.UnregisterCurrent();
            }
            if ((this.cueSkullLoop != null)) {
                this.cueSkullLoop.Stop();
                this.cueSkullLoop = null;
            }
            Program.game.xEntityMaster.xTwilightControl.RemoveRenderComponent(this.xRenderComponent);
            base.OnDestroy();
        }
    }
    
    /// <summary>
    /// Javelin projectile moved by v2DirVelocity every frame and destroyed after 100 frames.
    /// </summary>
    public class BishopJavelinToss : ISpellInstance{
        
        public AttackPhase xAttackPhasePlayer;
        
        public Vector2 v2DirVelocity;
        
        public int iCounter = 0;
        
        public int iState = 0;
        
        public Effect_ArrowTrail xTrailEffect;
        
        public BishopJavelinToss() {
        }
        
        public override void Init(InMessage msg, params float[] p_afInitFloats) {
            this.bToBeDestroyed = true;
        }
        
        public override void Recall() {
        }
        
        public override void ClientUpdate() {
            Update();
        }
        
        public override void Update() {
            if (bToBeDestroyed) {
                return;
            }
            // Trail progress equals the distance travelled from the trail's start point.
            xTrailEffect.SetProgress(Vector2.Distance(xTrailEffect.v2Start, xTransform.v2Pos));
            ++iCounter;
            if (iCounter % 2 == 0) {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, 0.06f, 0.6f, 0));
            }
            // The attack phase is registered on the first update that finds it unregistered,
            // instead of at creation.
            if (xAttackPhasePlayer != null) {
                if (!xAttackPhasePlayer.bRegistered) {
                    xAttackPhasePlayer.RegisterCurrent();
                }
            }
            xTransform.v2Pos += v2DirVelocity;
            // The trail starts fading on the fifth frame while the javelin keeps moving.
            if (iCounter == 5) {
                xTrailEffect.Fade();
            }
            if (iCounter >= 100) {
                bToBeDestroyed = true;
            }
            // Copies the local position into the server position each frame, keeping the two in
            // step.
            xTransform.v2ServerPos = xTransform.v2Pos;
        }
        
        public override void UpdatePosition() {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) {
                return;
            }
            xTransform.DoPush(1f);
        }
        
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {
            if (xBaseStats != null) {
                bDidHitMonster = true;
            }
        }
        
        /// <summary>
        /// Runs the base cleanup first, then unregisters the attack phase if one is set.
        /// </summary>
        public override void OnDestroy() {
            base.OnDestroy();
            if (xAttackPhasePlayer != null) {
                xAttackPhasePlayer.UnregisterCurrent();
            }
        }
    }
}
