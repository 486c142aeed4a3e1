/*
 * Drives a boss enemy through a frame-counted state machine on the host, and mirrors the parts
 * that clients must simulate locally. Each host frame, OnUpdate moves the owner along
 * v2RandMoveDir and counts iNextHardUpdate down. While idle, it alternates between an attack
 * chosen by v2TacticalPosition and a phase move to the next position in a fixed four-step cycle.
 * Animation callbacks gate firing, collider toggling and the looping phase sound, so several
 * states advance only when the animation reaches a marked event. The host sends instruction 0 (zap
 * template) and instruction 2 (wave bullet ID start) so that OnClientUpdate can replay the zap
 * preview and the wave bullets with matching IDs, and it answers a client's request 0 with
 * instruction 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    /// <summary>
    /// The host path (OnUpdate) and the client path (OnClientUpdate) share the state fields below.
    /// iCounter and iNextHardUpdate are reused by several states, so each state sets them when it
    /// is entered.
    /// </summary>
    public class RoguePhasemanAI : EnemyBehaviour
    {
        /// <summary>
        /// Frame counter for the current action. It is reset to 0 on entering the zap preview or a
        /// bullet round and incremented once per frame by whichever update path runs. The
        /// every-second and every-third-frame effects while phasing also read it.
        /// </summary>
        int iCounter;
        /// <summary>
        /// Countdown in frames, decremented on every host frame. Chillin acts once it reaches 0 or
        /// below, and Stunned uses it as the stun length.
        /// </summary>
        int iNextHardUpdate;
        /// <summary>
        /// Set on the first active update of either path, so EnterBattle runs only once.
        /// </summary>
        bool bInited;
        /// <summary>
        /// Set by animation event 3. Until then UpdateFiringNormalBullets holds iCounter at 0, so
        /// bullet timing starts from that event.
        /// </summary>
        bool bReadyToFire;
        bool bGonnaDie;
        bool bDying;

        /// <summary>
        /// When set, the next OnClientUpdate sends request 0 once and clears the flag; the host
        /// answers with instruction 1.
        /// </summary>
        public bool bSendClientQuery;

        public float fAggroDistance = 250;
        float fMinAttackDistance = 35;

        /// <summary>
        /// Index of the zap waypoint the owner is flying toward during the execute phase. It goes
        /// one past the last point for the trip home and two past it to end the sequence.
        /// </summary>
        public int iZapTargetProgress;
        /// <summary>
        /// Selects which list in llv2ZapTargets is used. The host picks it at random and sends it
        /// to clients with instruction 0.
        /// </summary>
        public int iZapTargetTemplate;

        /// <summary>
        /// Toggles the Chillin loop: false means the next timeout attacks, true means it phases to
        /// the next position.
        /// </summary>
        public bool bHasFiredThisRound;
        /// <summary>
        /// Set by BulletShieldedNotPG; it shortens the wait after a stun shot from 220 frames to
        /// 100.
        /// </summary>
        bool bSpecialShotBlocked;
        /// <summary>
        /// Replaced in the constructor by recBattleField grown by 100 on every side, which gives
        /// (29, -21, 588, 428). Bullets receive it as recOnlyActivateWithin.
        /// </summary>
        public Rectangle recActivateBulletsInside = Rectangle.Empty;
        /// <summary>
        /// Per-frame movement direction. OnUpdate adds it, scaled by fMovementSpeed, to the
        /// position only while the current animation is move-cancellable. It is recomputed as a
        /// unit vector toward v2PhaseTarget at the start of each leg.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        byte byEngageDir = 4;

        /// <summary>
        /// Every hard-coded point in this class has this vector subtracted. That puts the waypoint
        /// lists and phase targets in the same coordinates as xOwner's position, which they are
        /// compared against.
        /// </summary>
        Vector2 v2Dif = new Vector2(702, 156);

        /// <summary>
        /// Five waypoint templates built in the constructor, holding 8, 8, 8, 7 and 6 points. The
        /// zap preview traces one of them, and the execute phase flies through it in order.
        /// </summary>
        public List<List<Vector2>> llv2ZapTargets = new List<List<Vector2>>();

        public enum PhasemanAction : int
        {
            Chillin = 0,
            Phasing,
            PreparingZapZapZaaam,
            ExecutingZapZapZaaam,
            FiringNormalBullets,
            FiringNormalBullets_Hard,
            FiringStunBullet,
            Stunned,
        };

        public enum BulletMosOfDos : int
        {
            Wave = 0,
            Badoom
        };
        /// <summary>
        /// Pattern of the next bullet round. OnUpdate flips it each time a side position attacks;
        /// because it starts at Badoom, the first round becomes Wave.
        /// </summary>
        public BulletMosOfDos enPattern = BulletMosOfDos.Badoom;
        
        public PhasemanAction enCurrentAction;
        public enum Position : int
        {
            Center = 0,
            Top,
            Right,
            Bottom,
            Left,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        };
        public Position enCurrentPosition = Position.Top;

        /// <summary>
        /// Key for the position cycle in OnUpdate: Zero, (0,-1), (-1,0), (1,0), then Zero again. It
        /// also picks the attack: (0,-1) gives the stun shot, Zero the zap sequence, and the two
        /// side positions a bullet round.
        /// </summary>
        public Vector2 v2TacticalPosition = new Vector2(0, -1);
        /// <summary>
        /// Point the owner flies toward while Phasing or ExecutingZapZapZaaam. Arrival counts as
        /// within 10 units, after which the position snaps onto it.
        /// </summary>
        public Vector2 v2PhaseTarget = Vector2.Zero;

        /// <summary>
        /// Handle to the looping phase sound. Every start first stops any held cue, so at most one
        /// handle is kept.
        /// </summary>
        SoundSystem.CueWrapper xDuringPhaseShift;
        /// <summary>
        /// Next spell ID for wave bullets. The host reserves 120 IDs from ISpellInstance.iIDPool
        /// per round and sends the start value with instruction 2. FireGenericBullet then
        /// increments it for each unsent bullet, so host and client assign the same IDs in the same
        /// order.
        /// </summary>
        ushort iWavePatternIDStart;

        public Rectangle recBattleField = new Rectangle(129, 79, 388, 228);

        public StaticRenderComponent xTracerRC;

        /// <summary>
        /// Charge effect that the host spawns on animation event 2 with sub-code 0. It fades while
        /// FiringStunBullet lasts and is destroyed when the stun shot fires or on death.
        /// </summary>
        public SortedAnimated xChargeEffect;

        /// <summary>
        /// Only builds fixed data: the bullet activation rectangle, a tracer render component and
        /// the waypoint templates. Nothing is sent or started here.
        /// </summary>
        public RoguePhasemanAI( Enemy xEnemy ) : base()
        {
            this.xOwner = xEnemy;
            recActivateBulletsInside = new Rectangle(recBattleField.X - 100, recBattleField.Y - 100, recBattleField.Width + 200, recBattleField.Height + 200);

            xTracerRC = new StaticRenderComponent(RenderMaster.txCircleRad25, new TransformComponent(Vector2.Zero));
            xTracerRC.v2Offset = new Vector2(25, 25);
            xTracerRC.fScale = 0.05f;

            llv2ZapTargets.Add(new List<Vector2>());
            llv2ZapTargets[0].Add(new Vector2(1070, 300) - v2Dif);
            llv2ZapTargets[0].Add(new Vector2(1070, 408) - v2Dif);
            llv2ZapTargets[0].Add(new Vector2(958, 408) - v2Dif);
            llv2ZapTargets[0].Add(new Vector2(958, 300) - v2Dif);
            llv2ZapTargets[0].Add(new Vector2(1014, 295) - v2Dif);
            llv2ZapTargets[0].Add(new Vector2(1073, 354) - v2Dif);
            llv2ZapTargets[0].Add(new Vector2(1014, 412) - v2Dif);
            llv2ZapTargets[0].Add(new Vector2(955, 354) - v2Dif);

            llv2ZapTargets.Add(new List<Vector2>());
            llv2ZapTargets[1].Add(new Vector2(921, 353) - v2Dif);
            llv2ZapTargets[1].Add(new Vector2(984, 322) - v2Dif);
            llv2ZapTargets[1].Add(new Vector2(1014, 267) - v2Dif);
            llv2ZapTargets[1].Add(new Vector2(1044, 323) - v2Dif);
            llv2ZapTargets[1].Add(new Vector2(1106, 354) - v2Dif);
            llv2ZapTargets[1].Add(new Vector2(1044, 382) - v2Dif);
            llv2ZapTargets[1].Add(new Vector2(1014, 438) - v2Dif);
            llv2ZapTargets[1].Add(new Vector2(985, 382) - v2Dif);


            llv2ZapTargets.Add(new List<Vector2>());
            // Template 2 lists its first four points twice, so both the preview and the flight
            // cover the same span two times.
            llv2ZapTargets[2].Add(new Vector2(880, 337) - v2Dif);
            llv2ZapTargets[2].Add(new Vector2(880, 375) - v2Dif);
            llv2ZapTargets[2].Add(new Vector2(1148, 337) - v2Dif);
            llv2ZapTargets[2].Add(new Vector2(1148, 375) - v2Dif);
            llv2ZapTargets[2].Add(new Vector2(880, 337) - v2Dif);
            llv2ZapTargets[2].Add(new Vector2(880, 375) - v2Dif);
            llv2ZapTargets[2].Add(new Vector2(1148, 337) - v2Dif);
            llv2ZapTargets[2].Add(new Vector2(1148, 375) - v2Dif);

            llv2ZapTargets.Add(new List<Vector2>());
            llv2ZapTargets[3].Add(new Vector2(920, 296) - v2Dif);
            llv2ZapTargets[3].Add(new Vector2(1125, 300) - v2Dif);
            llv2ZapTargets[3].Add(new Vector2(909, 435) - v2Dif);
            llv2ZapTargets[3].Add(new Vector2(1019, 252) - v2Dif);
            llv2ZapTargets[3].Add(new Vector2(1087, 420) - v2Dif);
            llv2ZapTargets[3].Add(new Vector2(919, 296) - v2Dif);
            llv2ZapTargets[3].Add(new Vector2(1014, 296) - v2Dif);


            llv2ZapTargets.Add(new List<Vector2>());
            llv2ZapTargets[4].Add(new Vector2(834, 323) - v2Dif);
            llv2ZapTargets[4].Add(new Vector2(1206, 307) - v2Dif);
            llv2ZapTargets[4].Add(new Vector2(831, 284) - v2Dif);
            llv2ZapTargets[4].Add(new Vector2(1207, 267) - v2Dif);
            llv2ZapTargets[4].Add(new Vector2(822, 247) - v2Dif);
            llv2ZapTargets[4].Add(new Vector2(1015, 234) - v2Dif);
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Setting bDying stops OnUpdate from running any further state logic. Switching to
            // Chillin keeps OnClientUpdate from ticking a preview or bullet round.
            bDying = true;
            enCurrentAction = PhasemanAction.Chillin;

            // If a stun shot was still charging, the owner is marked defeated and the effect is
            // flagged for removal, so it does not outlive the boss.
            if (xChargeEffect != null)
            {
                xOwner.bDefeated = true;
                xChargeEffect.bToBeDestroyed = true;
                xChargeEffect = null;
            }


            // The death animation depends only on whether the facing equals 3.
            if (xOwner.byAnimationDirection != 3)
            {
                xOwner.xRenderComponent.SwitchAnimation(100, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(101, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        /// <summary>
        /// Client-side handler for the host's messages; the layout of afParams depends on the
        /// instruction ID.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Starts the zap preview from counter 0 with the host's template, so the client's
                // trace timing lines up with the host, which also reset iCounter when it sent
                // this.
                int iTargetTemplate = (int)afParams[0];
                
                this.iZapTargetTemplate = iTargetTemplate;
                enCurrentAction = PhasemanAction.PreparingZapZapZaaam;
                iCounter = 0;
                iZapTargetProgress = 0;
            }
            else if (byInstructionID == 1)
            {
                // Reply to request 0. The afParams are the active flag, HP, X and Y, in the order
                // RequestFromClient sends them.
                if (afParams[0] == 1)
                    bActive = true;
                xOwner.xBaseStats.iHP = (int)afParams[1];
                xOwner.xTransform.SetBoth(new Vector2(afParams[2], afParams[3]));
            }
            else if (byInstructionID == 2)
            {
                byte bTemp = 1;
                bReadyToFire = false;
                enCurrentAction = PhasemanAction.FiringNormalBullets;
                if (CAS.DifficultySetting > 0)
                {
                    enCurrentAction = PhasemanAction.FiringNormalBullets_Hard;
                }


                xOwner.xRenderComponent.SwitchAnimation((ushort)(32 + bTemp), Animation.CancelOptions.IgnoreIfPlaying);
                iCounter = Program.game.xNetworkInfo.ClientDelayInFrames;

                enPattern = BulletMosOfDos.Wave;

                
                    // Starting ID for the wave bullets. The client's FireGenericBullet calls
                    // consume it one at a time, in the same order as on the host.
                    iWavePatternIDStart = (ushort)afParams[0];
            }
        }

        /// <summary>
        /// Host answer to a client's request 0, carrying exactly the fields that instruction 1
        /// reads.
        /// </summary>
        public override void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                SendClientInstruction(1, bActive ? 1 : 0, xOwner.xBaseStats.iHP, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // A hit from the SupahPhase attack interrupts whatever state is running. The stun
            // lasts 440 frames minus 20 per difficulty modifier step; for example, modifier 2
            // gives 400 frames, which the Stunned branch of OnUpdate counts down.
            if (xAtPhase.xStats.sAttackHandle == "SupahPhase")
            {
                enCurrentAction = PhasemanAction.Stunned;
                iNextHardUpdate = 440 - Program.GetTheGame()._Enemy_GetDifficultyModifier() * 20;
                xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// Each animation event carries an action code in afAlterableValues[0]. Code 0 starts a
        /// phase (colliders off, sound on), 1 ends it (colliders on, sound off), 2 handles the stun
        /// shot, 3 opens fire, and 4 and 5 only start and stop the sound.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

                if (xDuringPhaseShift != null)
                {
                    xDuringPhaseShift.Stop();
                    xDuringPhaseShift = null;
                }
                xDuringPhaseShift = Program.game.xSoundSystem.PlayCue("phase_shift_mid", xOwner);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

                if (xDuringPhaseShift != null)
                {
                    xDuringPhaseShift.Stop();
                    xDuringPhaseShift = null;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Clients skip the stun shot. The host creates that bullet with the
                // send-to-clients flag set.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

                // Sub-code 0 in afAlterableValues[1] begins the charge, and sub-code 1 releases
                // the shot.
                if (xIns.xEvent.afAlterableValues[1] == 0)
                {
                    this.xChargeEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(3, 8),
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanGreenShotCharge, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
                else if (xIns.xEvent.afAlterableValues[1] == 1)
                {
                    // Default aim is straight along +Y. It is replaced by the first target whose
                    // normalized offset from the muzzle has X between -0.5 and 0.5, meaning within
                    // 30 degrees of straight up or down. For example, an offset of (30, 100)
                    // normalizes to about (0.29, 0.96) and is taken, while (100, 30) is not.
                    Vector2 v2MoveDir = new Vector2(0, 1);
                    List<WorldActor> llxTargetList = Program.game._Enemy_GetTargetList(this, true);
                    Vector2 v2Dif;
                    for (int i = 0; i < llxTargetList.Count; i++)
                    {
                        // The muzzle point pos + (5, 14) is the same point FireYellowBullet spawns
                        // from, so the aim matches the flight.
                        v2Dif = Vector2.Normalize(llxTargetList[i].xTransform.v2Pos - (xOwner.xTransform.v2Pos + new Vector2(5, 14)));
                        if (v2Dif.X > -0.5f && v2Dif.X < 0.5f)
                        {
                            v2MoveDir = v2Dif;
                            break;
                        }
                    }

                    FireYellowBullet(v2MoveDir, 3.5f, 1, 80);

                    if (xChargeEffect != null)
                    {
                        this.xChargeEffect.bToBeDestroyed = true;
                        xChargeEffect = null;
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // Releases UpdateFiringNormalBullets, which until now has kept iCounter at 0.
                this.bReadyToFire = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                if (xDuringPhaseShift != null)
                {
                    xDuringPhaseShift.Stop();
                    xDuringPhaseShift = null;
                }
                xDuringPhaseShift = Program.game.xSoundSystem.PlayCue("phase_shift_mid", xOwner);
            }

            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                if (xDuringPhaseShift != null)
                {
                    xDuringPhaseShift.Stop();
                    xDuringPhaseShift = null;
                }
            }
        }

        /// <summary>
        /// Draws the preview of the zap route, one leg every iFrameRate frames, then switches to
        /// ExecutingZapZapZaaam. Host and client both run it from the same iCounter, so both show
        /// the same trace.
        /// </summary>
        void ZapZapZaamPrepareUpdate()
        {
            Vector2 v2RawDir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
            float fBaseRot = Utility.Vector2ToRadians(v2RawDir);

            // Frames per leg: 15 normally, or 10 at a higher base difficulty.
            int iFrameRate = 15;
            if (GameSessionData.iBaseDifficulty > 0)
                iFrameRate = 10;

            // Derives the leg index from the counter, with a four-leg lead-in. At rate 15,
            // counters 45–59 give -1 (owner to the first point) and 60–74 give 0 (point 0 to point
            // 1). Below 45 the result is under -1, so nothing is drawn.
            int iTravelFromTo = (int)Math.Floor(((iCounter - (iFrameRate * 4)) / (float)iFrameRate));
            if (iTravelFromTo < llv2ZapTargets[this.iZapTargetTemplate].Count && iTravelFromTo >= -1)
            {
                Vector2 v2From;

                // Leg -1 starts at the owner and the last leg ends back at the owner, so the trace
                // forms a closed loop.
                if (iTravelFromTo >= 0)
                    v2From = llv2ZapTargets[this.iZapTargetTemplate][iTravelFromTo];
                else
                    v2From = xOwner.xTransform.v2Pos;

                Vector2 v2To;

                if (iTravelFromTo < llv2ZapTargets[this.iZapTargetTemplate].Count - 1)
                    v2To = llv2ZapTargets[this.iZapTargetTemplate][iTravelFromTo + 1];
                else
                    v2To = xOwner.xTransform.v2Pos;

                // Takes the position on the leg now and one frame ago. For example, counter 67 at
                // rate 15 gives lerp factors 7/15 and 6/15.
                int iBasicCounter = iCounter % iFrameRate;
                float fLerpFactor = iBasicCounter / (float)iFrameRate;
                Vector2 v2CurPos = Vector2.Lerp(v2From, v2To, fLerpFactor);

                iBasicCounter = (iCounter - 1) % iFrameRate;
                fLerpFactor = iBasicCounter / (float)iFrameRate;
                Vector2 v2PreviousPos = Vector2.Lerp(v2From, v2To, fLerpFactor);

                // At the start of a leg, the previous-frame factor would be 14/15 on the new leg
                // rather than a point on the old one. The step is therefore collapsed to a single
                // point.
                if (iCounter % iFrameRate == 0)
                    v2PreviousPos = v2CurPos;

                float fDistFromLastToCur = Vector2.Distance(v2PreviousPos, v2CurPos);

                // Fills the step with dots about 1.5 units apart. A 112-unit leg at rate 15 moves
                // about 7.5 units per frame, which gives 4 intervals and 5 dots.
                int iSegmentationDetail = (int)((fDistFromLastToCur) / 1.5f);
                for (int j = 0; j <= iSegmentationDetail; j++)
                {
                    RenderComponent xTempTracer = new StaticRenderComponent(RenderMaster.txCircleRad25, new TransformComponent(Vector2.Lerp(v2CurPos, v2PreviousPos, j / (float)(iSegmentationDetail))));
                    xTempTracer.fScale = 0.05f;
                    xTempTracer.fAlpha = 0.75f;
                    xTempTracer.cColor = Color.LightYellow;
                    // Each dot is a fading effect, so the trace shows as a short trail that
                    // disappears behind the moving point.
                    Program.game._EffectMaster_AddEffect(new _Effect_GenericFadeOut(xTempTracer, 0, 0.03f, 1.0f, RenderMaster.SubRenderLayer.BelowSorted));
                }
            }

            // Runs once per leg boundary. It marks the waypoint where the leg starts, waits four
            // legs' worth of frames after the last waypoint, then starts the flight.
            if (iTravelFromTo >= 0 && (iCounter % iFrameRate == 0))
            {
                if (iTravelFromTo < llv2ZapTargets[this.iZapTargetTemplate].Count)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(llv2ZapTargets[this.iZapTargetTemplate][iTravelFromTo],
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanPhaseTarget, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
                else if (iTravelFromTo != llv2ZapTargets[this.iZapTargetTemplate].Count + 4)
                {
                    return;
                }
                else
                {
                    enCurrentAction = PhasemanAction.ExecutingZapZapZaaam;
                    // Only the host sets the flight animation, the first target and the direction.
                    // Clients just leave the preview state.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(54, Animation.CancelOptions.IgnoreIfPlaying);

                        v2PhaseTarget = llv2ZapTargets[this.iZapTargetTemplate][0];
                        v2RandMoveDir = Vector2.Normalize(v2PhaseTarget - xOwner.xTransform.v2Pos);
                    }
                }
            }
        }

        /// <summary>
        /// Runs one frame of a bullet round for whichever pattern enPattern holds. Once
        /// bReadyToFire is set, the round lasts until iCounter reaches 180, then returns to Chillin
        /// with an 80-frame wait.
        /// </summary>
        public void UpdateFiringNormalBullets()
        {
            if (!bReadyToFire)
            {
                iCounter = 0;
                return;
            }

            if (iCounter >= 180)
            {
                enCurrentAction = PhasemanAction.Chillin;
                iNextHardUpdate = 80;
                // Switches to animation 40 plus the facing only if the active animation is 30 or
                // above.
                if (xOwner.xRenderComponent.iActiveAnimation >= 30)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(40 + xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                return;
            }

            // Wave fires every third frame. The first ready frame has counter 1, so volleys come
            // at counters 3 to 177, 59 in all. The Hard action adds a second bullet per volley,
            // giving at most 118 bullets within the 120 reserved IDs.
            if (enPattern == BulletMosOfDos.Wave && (iCounter % 3 == 0))
            {
                Vector2 v2RawDir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                float fBaseRot = Utility.Vector2ToRadians(v2RawDir);

                xOwner.xRenderComponent.SwitchAnimation((ushort)(36 + xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                // In the first 60 frames of every 120, the angle runs from base-π toward base; in
                // the next 60 it runs from base back toward base-π. For example, counters 30 and
                // 90 both aim at base-π/2, but the sweep is moving in opposite directions.
                int iCounterWrap = iCounter % 120;

                int iCounterFromStart = iCounter % 60;
                if (iCounterWrap < 60)
                {
                    FireGenericBullet(Utility.RadiansToVector2(fBaseRot - MathHelper.Pi + (MathHelper.Pi) * (iCounterFromStart / 60f)), 4, 1, 200, false);
                }
                else
                {
                    FireGenericBullet(Utility.RadiansToVector2(fBaseRot - (MathHelper.Pi) * (iCounterFromStart / 60f)), 4, 1, 200, false);
                }

                // Hard adds a mirrored stream that sweeps the other way, offset by π/120, so the
                // two streams cross in the middle of each sweep.
                if (enCurrentAction == PhasemanAction.FiringNormalBullets_Hard)
                {
                    if (iCounterWrap < 60)
                    {
                        FireGenericBullet(Utility.RadiansToVector2(fBaseRot - 
                            (MathHelper.Pi) * (iCounterFromStart / 60f) - (MathHelper.PiOver4 / 30)), 4, 1, 200, false);
                    }
                    else
                    {
                        FireGenericBullet(Utility.RadiansToVector2(fBaseRot - MathHelper.Pi + 
                            (MathHelper.Pi) * (iCounterFromStart / 60f) + (MathHelper.PiOver4 / 30)), 4, 1, 200, false);                   
                    }
                }

                return;
            }

            // Badoom fires four mega bullets 30 frames apart, at base-π+kπ/5 for k = 1 to 4. This
            // is a fan stepping toward base; k = 1 gives base-4π/5 and k = 4 gives base-π/5.
            if (enPattern == BulletMosOfDos.Badoom)
            {
                Vector2 v2RawDir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                float fBaseRot = Utility.Vector2ToRadians(v2RawDir);

                if (iCounter == 20)
                {
                    FireMegaBullet(Utility.RadiansToVector2(fBaseRot - MathHelper.Pi + MathHelper.Pi / 5), 2, (float)0.98f, 120);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(44 + xOwner.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                }

                if (iCounter == 50)
                {
                    FireMegaBullet(Utility.RadiansToVector2(fBaseRot - MathHelper.Pi + MathHelper.Pi / 5 * 2), 2, (float)0.98f, 120);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(44 + xOwner.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                }

                if (iCounter == 80)
                {
                    FireMegaBullet(Utility.RadiansToVector2(fBaseRot - MathHelper.Pi + MathHelper.Pi / 5 * 3), 2, (float)0.98f, 120);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(44 + xOwner.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                }

                if (iCounter == 110)
                {
                    FireMegaBullet(Utility.RadiansToVector2(fBaseRot - MathHelper.Pi + MathHelper.Pi / 5 * 4), 2, (float)0.98f, 120);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(44 + xOwner.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                }

                // A higher base difficulty fills each gap 15 frames later with the same four
                // angles in reverse order, so the fan sweeps back again.
                if (GameSessionData.iBaseDifficulty > 0)
                {
                    if (iCounter == 35)
                    {
                        FireMegaBullet(Utility.RadiansToVector2(fBaseRot - MathHelper.Pi + MathHelper.Pi / 5 * 4), 2, (float)0.98f, 120);
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(44 + xOwner.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                    }

                    if (iCounter == 65)
                    {
                        FireMegaBullet(Utility.RadiansToVector2(fBaseRot - MathHelper.Pi + MathHelper.Pi / 5 * 3), 2, (float)0.98f, 120);
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(44 + xOwner.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                    }

                    if (iCounter == 95)
                    {
                        FireMegaBullet(Utility.RadiansToVector2(fBaseRot - MathHelper.Pi + MathHelper.Pi / 5 * 2), 2, (float)0.98f, 120);
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(44 + xOwner.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                    }

                    if (iCounter == 125)
                    {
                        FireMegaBullet(Utility.RadiansToVector2(fBaseRot - MathHelper.Pi + MathHelper.Pi / 5), 2, (float)0.98f, 120);
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(44 + xOwner.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                    }
                }
                

                if (iCounter == 150)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(40 + xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
        }

        /// <summary>
        /// Client path. It sends the pending query, then advances only the zap preview and the
        /// bullet rounds, the two things it simulates itself; no other state runs here.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (bSendClientQuery)
            {
                bSendClientQuery = false;
                SendServerRequest(0);
            }

            if (!bActive)
                return;

            if (!bInited)
            {
                bInited = true;

                (xOwner as Boss).EnterBattle();
            }

            if (enCurrentAction == RoguePhasemanAI.PhasemanAction.PreparingZapZapZaaam)
            {
                // The counter is incremented before each update call, matching the host, where
                // OnUpdate increments it before the state branch.
                iCounter++;
                ZapZapZaamPrepareUpdate();
            }
            if (enCurrentAction == PhasemanAction.FiringNormalBullets || enCurrentAction == PhasemanAction.FiringNormalBullets_Hard)
            {
                iCounter++;
                UpdateFiringNormalBullets();
            }
        }

        /// <summary>
        /// Host path, run once per frame while the boss is active and neither destroyed nor dying.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bActive)
                return;

            if (xOwner.bToBeDestroyed || bDying)
                return;

            // randomInLogic supplies the random directions of the phase bullets.
            Random rand = Program.GetTheGame().randomInLogic;

            if (!bInited)
            {
                xOwner.xBaseStats.bUntargetable = false;

                iNextHardUpdate = 0;
                bInited = true;
                (xOwner as Boss).EnterBattle();
            }

            // Movement is applied here, before the state branch, in every state. It happens
            // whenever the direction is non-zero and the current animation is move-cancellable.
            if (this.v2RandMoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * this.v2RandMoveDir;
            }
            iCounter++;

            // Decremented in every state, so a value set on entering a state keeps counting down
            // regardless of which branch runs.
            iNextHardUpdate--;

            // Chillin waits out iNextHardUpdate. It then either attacks (bHasFiredThisRound is
            // false) or phases to the next tactical position (true).
            if (enCurrentAction == PhasemanAction.Chillin)
            {
                if (iNextHardUpdate <= 0)
                {
                    if (bHasFiredThisRound)
                    {
                        // Position cycle: Zero → (0,-1) → (-1,0) → (1,0) → Zero. Each step sets
                        // the target point and a starting animation.
                        if (this.v2TacticalPosition == Vector2.Zero)
                        {
                            enCurrentAction = PhasemanAction.Phasing;
                            xOwner.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.UseAnimationDefault);
                            v2PhaseTarget = new Vector2(1014, 248) - v2Dif;
                            // The v2RandMoveDir assigned here is overwritten by the normalized
                            // direction computed after the chain.
                            this.v2TacticalPosition = this.v2RandMoveDir = new Vector2(0, -1);
                        }
                        else if (v2TacticalPosition == new Vector2(0, -1))
                        {
                            enCurrentAction = PhasemanAction.Phasing;
                            xOwner.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.UseAnimationDefault);
                            v2PhaseTarget = new Vector2(833, 354) - v2Dif;
                            this.v2TacticalPosition = new Vector2(-1, 0);
                        }
                        else if (v2TacticalPosition == new Vector2(-1, 0))
                        {
                            enCurrentAction = PhasemanAction.Phasing;
                            xOwner.xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.UseAnimationDefault);
                            v2PhaseTarget = new Vector2(1206, 354) - v2Dif;
                            this.v2TacticalPosition = new Vector2(1, 0);
                        }
                        else if (v2TacticalPosition == new Vector2(1, 0))
                        {
                            enCurrentAction = PhasemanAction.Phasing;
                            xOwner.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.UseAnimationDefault);
                            v2PhaseTarget = new Vector2(1014, 351) - v2Dif;
                            this.v2TacticalPosition = Vector2.Zero;
                        }

                        // Unit direction toward the target; multiplied by fMovementSpeed, it
                        // becomes the per-frame step.
                        v2RandMoveDir = Vector2.Normalize(v2PhaseTarget - xOwner.xTransform.v2Pos);
                    }
                    else
                    {
                        // Marked before the attack is chosen, so the next timeout phases instead
                        // of attacking again.
                        bHasFiredThisRound = true;
                        if (v2TacticalPosition == new Vector2(0, -1))
                        {
                            enCurrentAction = PhasemanAction.FiringStunBullet;
                            xOwner.xRenderComponent.SwitchAnimation(18, Animation.CancelOptions.IgnoreIfPlaying);
                            bReadyToFire = false;
                            bSpecialShotBlocked = false;
                        }

                        else if (v2TacticalPosition == Vector2.Zero)
                        {
                            enCurrentAction = PhasemanAction.PreparingZapZapZaaam;
                            bReadyToFire = false;
                            xOwner.xRenderComponent.SwitchAnimation(50, Animation.CancelOptions.IgnoreIfPlaying);
                            iCounter = 0;
                            iZapTargetProgress = 0;
                            // Picks one of the five templates and sends the index to clients, so
                            // their preview uses the same list.
                            this.iZapTargetTemplate = Program.game.randomInLogic.Next(this.llv2ZapTargets.Count);

                            SendClientInstruction(0, iZapTargetTemplate);
                        }

                        else
                        {
                            byte byTemp = xOwner.byAnimationDirection;

                            // Reserves 120 IDs on every side-position attack, even when this round
                            // turns out to be Badoom.
                            this.iWavePatternIDStart = ISpellInstance.iIDPool;
                            ISpellInstance.iIDPool += 120;

                            bReadyToFire = false;
                            if (CAS.DifficultySetting > 0)
                            {
                                enCurrentAction = PhasemanAction.FiringNormalBullets_Hard;
                            }
                            else
                            {
                                enCurrentAction = PhasemanAction.FiringNormalBullets;
                            }

                            xOwner.xRenderComponent.SwitchAnimation((ushort)(32 + byTemp), Animation.CancelOptions.IgnoreIfPlaying);
                            iCounter = 0;

                            // The flip happens after the action is chosen, so this round already
                            // uses the new value: Badoom becomes Wave and clients are told, or
                            // Wave becomes Badoom. Only Wave rounds are sent as instruction 2.
                            if (enPattern == BulletMosOfDos.Badoom)
                            {
                                enPattern = BulletMosOfDos.Wave;
                                SendClientInstruction(2, iWavePatternIDStart);
                            }
                            else
                                enPattern = BulletMosOfDos.Badoom;
                        }
                    }
                }
            }
            else if (enCurrentAction == RoguePhasemanAI.PhasemanAction.Phasing)
            {
                // Arrival test: within 10 units of the target.
                bool bHasArrived = Vector2.Distance(xOwner.xTransform.v2Pos, v2PhaseTarget) < 10;

                // While the animation is in the 8–11 range, the owner leaves a ghost image every
                // third frame and sprays random bullets every second frame. Each spray is 1
                // bullet, or 4 at a higher base difficulty.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11))
                {
                    if ((iCounter % 3) == 0)
                    {
                        Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                    }

                    int iHuhMode = 1;
                    if (GameSessionData.iBaseDifficulty > 0)
                        iHuhMode = 4;

                    if ((iCounter % 2) == 0)
                    {
                        for (int i = 0; i < iHuhMode; i++)
                        {
                            FireGenericBullet(Utility.RandomizeVector2Direction(rand), 2, 1, 120);
                        }
                    }
                }

                if (bHasArrived)
                {
                    // Snapping removes the leftover gap of under 10 units. The landing animation
                    // is 12 plus the facing turned by two, so facing 1 gives (1+2)%4 = 3 and
                    // animation 15.
                    xOwner.xTransform.v2Pos = v2PhaseTarget;
                    byte byTemp = (byte)((xOwner.byAnimationDirection + 2) % 4);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + byTemp), Animation.CancelOptions.UseAnimationDefault);
                    // Wait before the attack: 160 frames minus 20 per base difficulty step, for
                    // example 140 at difficulty 1.
                    iNextHardUpdate = 160 - GameSessionData.iBaseDifficulty * 20;
                    enCurrentAction = PhasemanAction.Chillin;
                    bHasFiredThisRound = false;
                }
            }
            else if (enCurrentAction == PhasemanAction.FiringStunBullet)
            {
                // Fades the charge effect by 0.01 alpha per frame for as long as it exists.
                if (this.xChargeEffect != null)
                {
                    if (xChargeEffect.xRenderComponent.fAlpha > 0)
                    {
                        xChargeEffect.xRenderComponent.fAlpha -= 0.01f;
                    }
                }

                // The stun shot ends once the animation drops back into the 0–3 range. The
                // following wait is 220 frames, or 100 if the shot was shielded.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 0, 3))
                {
                    enCurrentAction = PhasemanAction.Chillin;
                    iNextHardUpdate = 220;

                    if (bSpecialShotBlocked)
                    {
                        iNextHardUpdate = 100;
                    }
                }
            }
            else if (enCurrentAction == PhasemanAction.PreparingZapZapZaaam)
            {
                ZapZapZaamPrepareUpdate();
            }
            else if (enCurrentAction == PhasemanAction.ExecutingZapZapZaaam)
            {
                // The zap flight reuses the phasing trail and spray, and on each arrival takes the
                // next waypoint in order.
                bool bHasArrived = Vector2.Distance(xOwner.xTransform.v2Pos, v2PhaseTarget) < 10;

                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11))
                {
                    if ((iCounter % 3) == 0)
                    {
                        Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                    }

                    int iHuhMode = 1;
                    if (GameSessionData.iBaseDifficulty > 0)
                        iHuhMode = 4;
                    if ((iCounter % 2) == 0)
                    {
                        for (int i = 0; i < iHuhMode; i++)
                        {
                            FireGenericBullet(Utility.RandomizeVector2Direction(rand), 2, 1, 120);
                        }
                    }
                }

                if (bHasArrived)
                {
                    // Progress is incremented on arrival. For an 8-point template, arriving at
                    // point 7 sets progress to 8 and the target to home; arriving home sets it to
                    // 9, which ends the sequence.
                    iZapTargetProgress++;
                    xOwner.xTransform.v2Pos = v2PhaseTarget;

                    if (iZapTargetProgress < llv2ZapTargets[this.iZapTargetTemplate].Count)
                    {
                        v2PhaseTarget = llv2ZapTargets[this.iZapTargetTemplate][iZapTargetProgress];
                    }
                    else
                    {
                        // Home is the same point the cycle uses for the Zero position, where
                        // v2TacticalPosition still points.
                        v2PhaseTarget = new Vector2(1014, 351) - v2Dif;
                    }

                    if (iZapTargetProgress > llv2ZapTargets[this.iZapTargetTemplate].Count)
                    {
                        byte byTemp = (byte)((xOwner.byAnimationDirection + 2) % 4);
                        xOwner.xRenderComponent.SwitchAnimation(14, Animation.CancelOptions.UseAnimationDefault);
                        iNextHardUpdate = 160 - GameSessionData.iBaseDifficulty * 20;
                        enCurrentAction = PhasemanAction.Chillin;
                        // Setting bHasFiredThisRound makes the next timeout phase on to (0,-1)
                        // instead of attacking from Zero again.
                        bHasFiredThisRound = true;
                    }
                    else
                    {
                        v2RandMoveDir = Vector2.Normalize(v2PhaseTarget - xOwner.xTransform.v2Pos);
                    }
                }
            }
            else if (enCurrentAction == PhasemanAction.FiringNormalBullets || enCurrentAction == PhasemanAction.FiringNormalBullets_Hard)
            {
                UpdateFiringNormalBullets();
            }
            else if (enCurrentAction == PhasemanAction.Stunned)
            {
                // When the stun countdown runs out, plays the recovery animation and waits 60
                // frames before Chillin acts.
                if (iNextHardUpdate <= 0)
                {
                    iNextHardUpdate = 60;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + xOwner.byAnimationDirection), Animation.CancelOptions.UseAnimationDefault);
                    enCurrentAction = PhasemanAction.Chillin;
                }
            }

            // Copies the final position of this frame into v2ServerPos.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// Sets a 60-frame countdown and marks the stun shot as blocked. The FiringStunBullet
        /// branch reads the flag when its animation ends and waits 100 frames instead of 220.
        /// </summary>
        public void BulletShieldedNotPG()
        {
            iNextHardUpdate = 60;
            bSpecialShotBlocked = true;
        }

        public void FireYellowBullet(Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime)
        {
            // Creates the stun shot at the owner position plus (5, 14), with knockback 20, damage
            // 40 plus 2 per difficulty modifier step, and shield crush against every guard except
            // a perfect one.
            _EnemySpells_PhasemanSpecialProjectile xBullet = (_EnemySpells_PhasemanSpecialProjectile)Program.GetTheGame()._EntityMaster_AddSpellInstance(
                SpellCodex.SpellTypes.Phaseman_SpecialBullet, xOwner, (xOwner.xTransform.v2Pos + new Vector2(5, 14)), true, fVelocity, fAcceleration, v2Direction.X, v2Direction.Y);

            xBullet.xSpellOwner = xOwner;
            xBullet.fVelocity = fVelocity;
            xBullet.v2Direction = v2Direction;
            ((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3;
            // Hit layers copy the owner's movement collider layers and add Players and Neutrals.
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);

            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 20;
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = 40 + Program.game._Enemy_GetDifficultyModifier() * 2;
            xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;

            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;

            xBullet.iDestroyAt = iSurviveTime;

            // The owner's virtual height is added to the bullet's own, so the bullet is drawn from
            // the owner's height.
            xBullet.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Creates a straight bullet from a muzzle that depends on the facing. With bSendToClients
        /// true, the spell is created with the send flag. With false, it takes the next ID from
        /// iWavePatternIDStart and runs its regular update on clients; this is how host and client
        /// each spawn the wave locally with matching IDs.
        /// </summary>
        public void FireGenericBullet(Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime, bool bSendToClients = true)
        {
            // Muzzle offset by facing: 0 gives (-9,-49), 1 gives (30,-21), 3 gives (-30,-21), and
            // any other value gives (5,12). While Phasing, (0,-10) overrides all of them.
            Vector2 v2Offset = new Vector2(5, 12);
            if (xOwner.byAnimationDirection == 0)
                v2Offset = new Vector2(-9, -49);
            else if (xOwner.byAnimationDirection == 1)
                v2Offset = new Vector2(30, -21);
            else if (xOwner.byAnimationDirection == 3)
                v2Offset = new Vector2(-30, -21);

            if (enCurrentAction == PhasemanAction.Phasing)
                v2Offset = new Vector2(0, -10);

            _EnemySpells_GenericStraightBullet xBullet;
            if (bSendToClients)
            {
                xBullet = (_EnemySpells_GenericStraightBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(
                SpellCodex.SpellTypes.Phaseman_GenericBullet, xOwner, (xOwner.xTransform.v2Pos + v2Offset), bSendToClients, fVelocity, fAcceleration, v2Direction.X, v2Direction.Y);
            }
            else
            {
                xBullet = (_EnemySpells_GenericStraightBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(
                iWavePatternIDStart++, SpellCodex.SpellTypes.Phaseman_GenericBullet, xOwner, (xOwner.xTransform.v2Pos + v2Offset), bSendToClients, fVelocity, fAcceleration,
                v2Direction.X, v2Direction.Y);
            }
            xBullet.bRunRegularUpdateOnClient = !bSendToClients;

            // Every generic bullet is set to home in when reflected, and the owner is recorded as
            // the spell owner.
            xBullet.bHomeInOnReflect = true;
            xBullet.xSpellOwner = xOwner;
            xBullet.fVelocity = fVelocity;
            xBullet.v2Direction = v2Direction;
            ((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3;
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);

            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 20;
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = 40 + Program.game._Enemy_GetDifficultyModifier() * 2;
            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;

            xBullet.iDestroyAt = iSurviveTime;
            xBullet.fAcceleration = fAcceleration;

            // The bullet only activates inside the enlarged battlefield rectangle built in the
            // constructor.
            xBullet.recOnlyActivateWithin = this.recActivateBulletsInside;

            xBullet.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Heavy bullet used by Badoom: knockback 50, damage 150 plus 8 per difficulty modifier
        /// step, and shield crush including perfect guard. The direction is not passed to the spawn
        /// call; it is only set on the instance afterwards.
        /// </summary>
        public void FireMegaBullet(Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime)
        {
            Vector2 v2Offset = new Vector2(5, 12);
            if (xOwner.byAnimationDirection == 0)
                v2Offset = new Vector2(-9, -49);
            else if (xOwner.byAnimationDirection == 1)
                v2Offset = new Vector2(30, -21);
            else if (xOwner.byAnimationDirection == 3)
                v2Offset = new Vector2(-30, -21);

            // While Phasing, the muzzle is the owner position itself instead of the facing offset.
            if (enCurrentAction == PhasemanAction.Phasing)
                v2Offset = new Vector2(0, 0);

            _EnemySpells_PhasemanMegabullet xBullet = (_EnemySpells_PhasemanMegabullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(
                SpellCodex.SpellTypes.Phaseman_Megabullet, xOwner, (xOwner.xTransform.v2Pos + v2Offset), true, fVelocity, fAcceleration);

            xBullet.xSpellOwner = xOwner;
            xBullet.fVelocity = fVelocity;
            xBullet.v2Direction = v2Direction;
            ((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3;
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);

            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 50;
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = 150 + Program.game._Enemy_GetDifficultyModifier() * 8;
            xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;

            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;

            xBullet.iDestroyAt = iSurviveTime;
            xBullet.fAcceleration = fAcceleration;

            // Shares the activation rectangle with the generic bullets.
            xBullet.recOnlyActivateWithin = recActivateBulletsInside;

            xBullet.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }
    }
}
