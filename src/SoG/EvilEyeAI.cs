/*
 * Drives a boss enemy drawn as a large eye with a movable pupil. It hops around the arena, dashes
 * and bounces off walls, spins while firing lasers, fires coloured and grid-shaped laser volleys
 * together with a wall of eyes, and plays a long death sequence. OnUpdate runs a frame-driven
 * state machine keyed on enCurrentAction and iCounter. Beside it runs a second laser-volley
 * machine keyed on iLaserShotState and iLaserShotLoop; animation callbacks, wall collisions and
 * xBagman push both between states. The server decides targets, random seeds and queued actions
 * and mirrors them through SendClientInstruction, which InstructionsFromServer decodes with the
 * same numeric ids, so clients rebuild the same lasers and jumps. Mini eyes spawned during tail
 * jumping form a linked chain starting at xNextInJumpChain, and they report back through
 * MiniEyeReportedDeath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using System.Xml.Serialization;
using Watchers;

using SoG;

namespace Behaviours
{
        /// <summary>
        /// Behaviour for the boss enemy held in xOwner. Almost every state change goes through
        /// enCurrentAction together with the per-update counter iCounter, which most branches reset
        /// to 0 when they switch. The helpers built in OnCreation (shadow, pupil, colliders, slide
        /// effects) are assumed non-null by every later method.
        /// </summary>
        public class EvilEyeAI : EnemyBehaviour
        {
            /// <summary>
            /// Animation ids used as ushort keys into the owner's render component animation
            /// dictionary; this class casts them for every SwitchAnimation on the body. The split
            /// pupils reuse Idle_Closed and Idle_Open as keys in their own small dictionaries.
            /// </summary>
            public enum AnimationsKey : ushort
            {
                Idle_Open = 0,
                Idle_Closed = 1,
                Jump_Open = 2,
                Jump_Closed = 3,
                Spawn_Open = 4,
                Eye_Split_Quadruple_Start = 5,
                Eye_Split_QuadrupleLight_Pulse = 6,
                Eye_Split_Quadruple_LastMoment = 7
            }
            /// <summary>
            /// Values carried in afAlterableValues[0] of animation callbacks.
            /// </summary>
            public enum ExternalAnimationCallbacks
            {
                StopFightCutscene,
                BounceJumpLand,
                DisplayQuadrupleOrbSplit,
                DisplayQuadrupleOrbLastMoment,
                QuadrupleOrbSplitPositionChange,
                QuadrupleOrbSplitRemove,
                DisplayEndCutsceneJumpAnimation,
                JumpingOutEnd_TurnVisibleGoForJump,
                DisableGhostiness,
                EyeBlinkTowardsCloseThenOpen
            }

            /// <summary>
            /// Firing colour shared by the green wall lasers: the big extra shots of
            /// CreateExtraLaserShot_Big and the vertical and horizontal grid lasers of the volley
            /// finale. It is static, so every instance sees the same value.
            /// </summary>
            public static Color GreenLaserColor = new Color(105, 231, 55); //I call this the Mutant Hunger Green color

            /// <summary>
            /// States read by OnUpdate, OnAnimationCallback and OnMovementCollision. Null only
            /// means "nothing queued" in enSwitchToActionAfterNextJump. DYING is entered only
            /// through Kill and is checked before every other state in OnUpdate.
            /// </summary>
            public enum Action { Null, Jumpin, JumpinIntoSocket, MidSpinBulletHell_Prepare, MidSpinBulletHell_Shooting, MidSpinLaserHell_Prepare, MidSpinLaserHell_Shooting, MidSpinLaserHell_Recover,
                                 TailJumping, TailJumpingReturning, TailJumpingIntoSocket, FlipperBouncing_Scanning, FlipperBouncing,
                                 Chillin, Walkin, NormalAttack, TakingDamage, SpecialAttack, LaserPuzzleAttack_Prepare, LaserPuzzleAttack, ColorLaser_Prepare, ColorLaser_ChargeAndFire, ColorLaser_AfterBlast,
                                 JumpingOut_Start, JumpingOut_End, JumpJumpWithLaser, StartCutscene, DYING};
            
            /// <summary>
            /// Aggro range: 200 by default, 1000 in RogueLike mode or after MakeAgressive, and at
            /// least 500 once the boss has been hit.
            /// </summary>
            public float fAggroDistance = 200f;

            /// <summary>
            /// Per-action counter. OnUpdate increments it once per active update before any state
            /// logic, so after a branch sets it to 0 the next update already sees 1. A threshold
            /// such as iCounter == 90 therefore fires on the 90th update after the reset. A
            /// negative value together with sSubAction "Wait" stalls the rest of the update.
            /// </summary>
            public int iCounter;
            /// <summary>
            /// Set once by Kill. It makes a second Kill return at once, and it makes OnUpdate skip
            /// all regular action logic if the action is ever changed away from DYING afterwards.
            /// </summary>
            bool bGonnaDie;

            /// <summary>
            /// Unit travel direction of the dash. It is set toward v2TargetForWallBounceLook when a
            /// dash starts, mirrored on each qualifying wall hit in OnMovementCollision, and zeroed
            /// when a new scanning round or a bullet-hell hop-out begins.
            /// </summary>
            Vector2 v2RandMoveDir = Vector2.Zero;
            int iCurrentSpeed;

            public List<Vector2> lv2GonnaFireLaserAtHere = new List<Vector2>();

            /// <summary>
            /// Position where a tail jump started; Recall spawns the first mini eye of the chain
            /// here, not at the boss's current position.
            /// </summary>
            public Vector2 v2EyeSpawnOrigin;

            /// <summary>
            /// Looping slide dust drawn at the right side, bound to the owner's transform so it
            /// moves with the boss. It stays at alpha 0 until FlipperBouncing picks which slides to
            /// show from the dash direction, and is hidden again when bouncing ends.
            /// </summary>
            public SortedAnimated xSlideEffectRight;
            /// <summary>
            /// Left counterpart of xSlideEffectRight, built from the same sheet with a horizontally
            /// flipped animation and origin (49, 36) instead of (1, 36).
            /// </summary>
            public SortedAnimated xSlideEffectLeft;

            /// <summary>
            /// Current state; the boss starts in Chillin. ChangeAction also clears sSubAction, but
            /// most code in this class assigns the field directly and leaves sSubAction as it was.
            /// </summary>
            public Action enCurrentAction = Action.Chillin;
            /// <summary>
            /// Sub-state string carried in network action updates. OnUpdate reacts only to "Wait",
            /// which holds the update while iCounter is negative and is cleared once the counter
            /// reaches 0.
            /// </summary>
            public string sSubAction = "";
            /// <summary>
            /// The two 39 by 39 gaps left open in the finale's laser grid; cleared and rebuilt each
            /// time the volley reaches loop 110 of state 4.
            /// </summary>
            public List<Rectangle> lrecSafeSpots = new List<Rectangle>();

            #region Sound Stuff
            /// <summary>
            /// These two flags let only the first big and the first small extra laser of a volley
            /// carry a firing sound. State 3 of the volley clears both before the next shot, so
            /// each volley plays one sound of each kind instead of one per laser.
            /// </summary>
            bool bBigLaserWatcherSoundSet;
            bool bSmallLaserWatcherSoundSet;

            /// <summary>
            /// Dash loop sound. It starts when a dash begins, replacing and stopping any previous
            /// loop; it is stopped and nulled on the stopping wall hit and in Kill.
            /// </summary>
            private SoundSystem.CueWrapper cueDashLoop;
            /// <summary>
            /// Loop of the spinning laser attack: started at counter 120 of
            /// MidSpinLaserHell_Shooting, stopped at the blast counter 700 or in Kill.
            /// </summary>
            private SoundSystem.CueWrapper cueLaserSpinLoop;
            /// <summary>
            /// Charge sound of the colour laser, started at the start counter of
            /// ColorLaser_ChargeAndFire and stopped when the end counter is reached.
            /// </summary>
            private SoundSystem.CueWrapper cueColorLaserChargeup;
            private SoundSystem.CueWrapper cueFireLaserCharge;
            private SoundSystem.CueWrapper cueFireLaserBlast;
            private SoundSystem.CueWrapper cueFireLaserLoop;
            #endregion;

            #region Jump Stuff

            /// <summary>
            /// Every landing point of the current tail jump. The same list object is handed to each
            /// mini eye through Initialize, so additions here are seen by the chain. It is cleared
            /// when the boss lands back in its socket.
            /// </summary>
            public List<Vector2> lv2AllJumpTargets = new List<Vector2>();

            /// <summary>
            /// Start of the current hop. The hop code lerps xTransform.v2Pos from here to
            /// v2JumpTarget, and after each landing the server sends both points to clients with
            /// instruction 10.
            /// </summary>
            public Vector2 v2JumpOrigin;
            public Vector2 v2JumpTarget;
            /// <summary>
            /// Heading of the random hop walk. It is rotated a little on every landing and steered
            /// inward when a target lands in static geometry near the edges of recHomeRectangle.
            /// </summary>
            public Vector2 v2JumpDirection;

            /// <summary>
            /// Flat 60 by 20 static collider that follows the owner's transform. It starts inactive
            /// and is switched on by DisableGhostiness and when wall bouncing stops. It is switched
            /// off when a dash starts and at the end of the death sequence.
            /// </summary>
            public BoxCollider colIndependentBodyCollider;

            public int iJumpsDone;

            #endregion

            /// <summary>
            /// Landing counter of JumpJumpWithLaser. The landing where count % iChillLaserModValue
            /// equals iChillLaserChargeAt fires a laser, and the landing where it equals 0 picks a
            /// new target. For example, with mod 4 and charge 2 the boss fires on landings 2, 6 and
            /// 10 and retargets on 4 and 8.
            /// </summary>
            public int iChillLaserJumpCount = 0;
            /// <summary>
            /// Default values only; GoIntoChillLaserBounce overwrites both fields every time it is
            /// called.
            /// </summary>
            public int iChillLaserModValue = 4;
            public int iChillLaserChargeAt = 2;
            /// <summary>
            /// True when the last hop laser started at the pupil. While airborne, the hop code then
            /// keeps that laser's origin on the pupil, and the laser draws above sorted sprites.
            /// </summary>
            public bool bChillLaserFiredFromEye = false;
            /// <summary>
            /// When set, every BounceJumpLand callback that is not a socket landing also spawns a
            /// ghost spawning crate at the boss.
            /// </summary>
            public bool bSpawnGhostSpawnerEyeOnLand = false;
            /// <summary>
            /// Lets the colour laser use xBagman's side eyes too: they are shown, set confused at
            /// the blast and fire their own coloured lasers.
            /// </summary>
            public bool bUseSideEyesForColorLaser = false;


            #region Drawing Stuff

            /// <summary>
            /// Ground shadow registered on shadow layer 60. Its alpha and scale are driven by the
            /// hop code, the intro jump and the JumpingOut_End frames, and it starts invisible.
            /// </summary>
            public StaticRenderComponent rcShadow;

            #endregion

            #region Jumpin' Stuff
            /// <summary>
            /// Head of the singly linked chain of mini eyes. EyesInChain and MiniEyeReportedDeath
            /// walk it through each eye's own xNextInJumpChain until null.
            /// </summary>
            public MiniBounceEyeV2AI xNextInJumpChain;

            /// <summary>
            /// Pupil renderer chained to the body. Most attacks aim by setting its xToFollow
            /// transform, and its v2LastRenderPosition is the origin of pupil lasers, bullets and
            /// the puzzle beam.
            /// </summary>
            public EvilEyePupilRenderComponent rcEye;

            /// <summary>
            /// Placeholder owner passed to BlockEyes when the colour laser's wall of eyes is
            /// blocked. OnUpdate marks it destroyed when iDestroyLaserDummyIn counts down to zero.
            /// </summary>
            public IEntity xDummyToDestroyAtColorLaserEnd;
            /// <summary>
            /// Updates left until xDummyToDestroyAtColorLaserEnd is destroyed; 0 means idle. A
            /// value of 1 destroys it on the very next update, even while the behaviour is
            /// inactive.
            /// </summary>
            public int iDestroyLaserDummyIn = 0;
            #endregion

            /// <summary>
            /// Action entered after the next landing of an out-jump. Only non-clients apply it at
            /// the landing; it is then reset to Null.
            /// </summary>
            public Action enSwitchToActionAfterNextJump = Action.Null;

            #region Jump Attacks

            /// <summary>
            /// Mini eyes still to spawn in the current tail jump. While positive, each landing
            /// queues the owner for Recall, which spawns the chain and sets this back to 0.
            /// </summary>
            public int iNumberOfMiniEyesToSpawn = 0;
            /// <summary>
            /// Remaining bounce rounds of the dash, decremented on each stopping wall hit. Above
            /// zero a new scanning round starts; at zero the dash ends.
            /// </summary>
            public int iWallBouncesUntilStop = 0;
            /// <summary>
            /// Angle of the last spin laser. Each shot adds a random step between pi/4 and pi/2,
            /// drawn from randLaserHell, so two consecutive lasers always differ by at least 45
            /// degrees.
            /// </summary>
            public float fLastLaserSpinRadian;

            /// <summary>
            /// Look target of the pupil while scanning and dashing. It drifts toward
            /// v2TargetForWallBounceLook during scanning and sits 20 px ahead of the boss during
            /// the dash.
            /// </summary>
            public TransformComponent xWallBounceScanningTransform;
            /// <summary>
            /// Point the dash heads toward. ChooseTargetForWallBounce picks it on non-clients, and
            /// clients receive it in instruction 7.
            /// </summary>
            public Vector2 v2TargetForWallBounceLook;
            /// <summary>
            /// Shockwave variant of the dash: each qualifying wall hit spawns five shockwaves, and
            /// dash speed is fixed at 3.
            /// </summary>
            public bool bSpawnShockwavesOnBounce = false;

            /// <summary>
            /// Enables the hopping block of OnUpdate. While true the boss moves in 32-update hops
            /// from v2JumpOrigin to v2JumpTarget.
            /// </summary>
            public bool bOutJumping = false;
            /// <summary>
            /// False until the first wall hit of a dash. Before it the dash slows from 16 and
            /// leaves extra trailing smoke; after it the speed is a flat 6 and the afterimage fades
            /// faster.
            /// </summary>
            public bool bHasHitFirstWallInBounce = false;

            #endregion

            #region Laser Attack Stuff

            /// <summary>
            /// Stage of the laser puzzle beam: 0 off, 1 aiming with a 3 px line, 2 firing with a
            /// wide beam. RenderLaser draws by it, and the puzzle timeline copies it to every
            /// laser-party mini eye.
            /// </summary>
            public int iLaserStage = 0;
            /// <summary>
            /// End of the puzzle beam: the position of the first live laser-party eye it reaches,
            /// or the point where RecalculateLaser stopped.
            /// </summary>
            public Vector2 v2LaserEndPoint;
            /// <summary>
            /// Sorted render component that calls RenderLaser. Its transform is a new
            /// TransformComponent built from the spawn position, so it does not move with the
            /// owner.
            /// </summary>
            public DelegateRenderComponent delRender;
            
            /// <summary>
            /// Mini eye the puzzle beam was aimed at. If it is null or destroyed before stage 1,
            /// the timeline jumps straight to stage 1.
            /// </summary>
            public Enemy xEyeToTargetForLaser;
            /// <summary>
            /// When set, red explosions appear at v2LaserEndPoint every 4th update while the beam
            /// is in stage 2.
            /// </summary>
            public bool bIsLaserEndpoint = false;
            /// <summary>
            /// 0 while the beam is at full width. Once set to 1, RenderLaser increments it each
            /// draw and narrows the beam from 12 px to 3, 2 and then 1.
            /// </summary>
            public int iLaserFadeOutCounter = 0;
            /// <summary>
            /// Draws left that spawn aiming particles along the beam. The puzzle sets it to 140 at
            /// stage 1, and RenderLaser decrements it.
            /// </summary>
            public int iPrepareForLaunchCountdown = 0;

            /// <summary>
            /// Updates until the next spin laser fires. It restarts at 30 minus one per 20 updates
            /// elapsed since counter 100, and never goes below 10.
            /// </summary>
            public int iLaserSpinCounter = 0;
            /// <summary>
            /// Updates spent in the current iLaserShotState; it is incremented at the top of every
            /// update while the state is positive.
            /// </summary>
            public int iLaserShotLoop = 0;
            /// <summary>
            /// Volley state: 1 aims and fires, 2 waits for the main shot to end, 3 pauses 4
            /// updates, 4 runs the finale, 5 winds it down, and 100 matches no branch, so the
            /// volley goes idle. 0 means no volley.
            /// </summary>
            public int iLaserShotState = 0;
            public int iLaserShotsFired = 0;
            /// <summary>
            /// Difficulty passed to EnterLaserShotPattern. Any value above 0 removes the 5-update
            /// aiming wait of state 1, even on difficulty setting 0.
            /// </summary>
            public int iLaserShotDifficulty = 0;
            /// <summary>
            /// Extra build-up delay for the finale: on the server it equals the worst client's
            /// frame delay, and clients read it from instruction 6.
            /// </summary>
            public int iExtraDelayForLaserShotEndFiesta;

            /// <summary>
            /// Transform the pupil and the main shot aim at. EnterLaserShotPattern sets it to the
            /// locked player's live transform, so aim follows movement until state 1 snapshots it.
            /// </summary>
            public TransformComponent xLaserShotTarget;

            /// <summary>
            /// Most recent pupil laser. State 2 of the volley and the hop code keep moving its
            /// origin with the pupil, and its bToBeDestroyed flag is what ends state 2.
            /// </summary>
            public ArbitraryLaser xLaserShotWatcher;
            /// <summary>
            /// Random source of the finale grid. The server reseeds it and sends the seed in
            /// instruction 6, so the safe spots come out the same on every peer that receives it.
            /// </summary>
            public Random randLaserShotEndFiesta = new Random();
            /// <summary>
            /// Random source of the spin lasers, reseeded from the seed sent in instruction 13 so
            /// laser angles match between server and clients.
            /// </summary>
            public Random randLaserHell = new Random();

            #endregion

            /// <summary>
            /// Companion object holding the wall of eyes, the laser eyes and the chosen colours.
            /// This class sends it death, wall-bounce-stop and socket notifications and reads
            /// iColorLasersFired from it.
            /// </summary>
            public Bagmen.Ghostship_F3_EyeBossBagman xBagman;

            /// <summary>
            /// Contact damage of the dashing body. DisableGhostiness creates it only if it is null,
            /// a dash start registers it, and socket landing unregisters it and sets it back to
            /// null.
            /// </summary>
            public AttackPhase xBodyAP, xLaserAP;

            /// <summary>
            /// Coloured pupils shown during the colour laser. DisplayQuadrupleOrbSplit creates
            /// them, QuadrupleOrbSplitPositionChange moves them and QuadrupleOrbSplitRemove empties
            /// the list.
            /// </summary>
            public List<SortedAnimated> lxSplitPupils = new List<SortedAnimated>();
            /// <summary>
            /// Colour laser watchers still alive. They are turned off and the list is cleared at
            /// the end of the colour laser timeline and in state 5 of the finale.
            /// </summary>
            public List<Watchers.EyeFightColorLaserWatcher> lxColorLaserWatchers = new List<Watchers.EyeFightColorLaserWatcher>();

            /// <summary>
            /// Tail jump variant. While more than four mini eyes are alive, each reported death
            /// turns one random live eye blue.
            /// </summary>
            public bool bTailJumpingVariant_HitTheBlueEye = false;

            /// <summary>
            /// Next spell id for spinning bullets. JumpOutIntoAction reserves a block of 300 ids
            /// from ISpellInstance.iIDPool starting here, and FireGenericBulletOutOfEye consumes
            /// them one by one.
            /// </summary>
            public ushort iSpinningBulletID;

            /// <summary>
            /// Beam angle of the laser puzzle. It is computed once when aiming ends and is read by
            /// RecalculateLaser and the aiming particles.
            /// </summary>
            public float fLaserPuzzleLookDir;
            
            #region Constructor
            /// <summary>
            /// Binds the behaviour to its enemy; colliders and renderers are built later in
            /// OnCreation. RogueLike mode starts with a 1000 aggro range instead of 200.
            /// </summary>
            public EvilEyeAI(Enemy xEnemy)
            {
                xOwner = xEnemy;

                if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                {
                    fAggroDistance = 1000f;
                }
            }
            #endregion

            /// <summary>
            /// Widens the aggro range to 1000 in any game mode.
            /// </summary>
            public override void MakeAgressive()
            {
                fAggroDistance = 1000;
            }

            #region Creation
            /// <summary>
            /// Builds every helper the states rely on: the independent body collider, the shadow,
            /// the chained pupil renderer, the laser delegate renderer and the two slide effects.
            /// It runs once, and later methods use these fields without null checks.
            /// </summary>
            public override void OnCreation()
            {
                // Registered as a static collider with mass 10000, flagged flat and left inactive
                // until DisableGhostiness or the end of wall bouncing enables it.
                colIndependentBodyCollider = new BoxCollider(60,20, 0f, Vector2.Zero, xOwner.xTransform, 10000f, null);
                Program.game.xCollisionMaster.RegisterStaticCollider(colIndependentBodyCollider);
                colIndependentBodyCollider.bIsActive = false;
                colIndependentBodyCollider.bIsFlatCollider = true;

                // The real shadow texture is moved into txTwilightRender and txTexture is set to
                // the force-render null texture. The shadow starts at alpha 0, 5 px higher, on
                // shadow layer 60.
                rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Jump/Shadow"), xOwner.xTransform);
                rcShadow.fAlpha = 0f;
                rcShadow.txTwilightRender = rcShadow.txTexture;
                rcShadow.txTexture = RenderMaster.txNullTex_ForceRender;
                rcShadow.v2Offset += new Vector2(0f, -5f);
                Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);

                // Pupil renderer built from an iris and a stencil texture, offset (-67, -75) from
                // the body. It is added to the body's chain render and flagged registered by hand,
                // because it is never registered on its own.
                rcEye = new EvilEyePupilRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/Open/Iris"), CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/Open/IdleFrameStencil"), new Vector2(-67f, -75f), xOwner.xRenderComponent);
                xOwner.xRenderComponent.lxChainRender.Add(rcEye);
                rcEye.bRegistered = true;
                // Pupil travel tuning: centre 30 px above the anchor, 50 px half width, vertical
                // limit 12 and iris offset (11, 11). JumpingOutEnd_TurnVisibleGoForJump later
                // swaps in the jump stencil and a 37 px half width.
                rcEye.v2EyeCenterOffset = new Vector2(0f, -30f);
                rcEye.fHalfWidth = 50f;
                rcEye.fYMaxAdjust = 12f;

                rcEye.v2IrisOffset = new Vector2(11f, 11f);
                rcEye.xToFollow = CAS.LocalPlayer.xEntity.xTransform;

                // RenderLaser is drawn through this component as a sorted render. Because Vector2
                // is a struct, the transform gets a copy of the spawn position rather than a link
                // to the owner.
                delRender = new DelegateRenderComponent(RenderLaser);
                delRender.xTransform = new TransformComponent(xOwner.xTransform.v2Pos);
                delRender.fVirtualHeight = 30f;
                Program.game.xRenderMaster.RegisterSortedRenderComponent(delRender);


                // Slide dust: a looping animation on a 50 by 37 frame grid that ignores restart
                // requests while playing. The chameleon effect is then bound to the owner's
                // transform so it travels with the boss.
                Animation aniSlide = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/Slide/Effect"), new Vector2(1f, 36f), 4, 4, 50, 37, 0,0,100);
                aniSlide.enLoopSettings = Animation.LoopSettings.Looping;
                aniSlide.enCancelOptions = Animation.CancelOptions.IgnoreIfPlaying;
                xSlideEffectRight = SortedAnimated.CreateChameleon(new Vector2(197f, 82f), aniSlide);
                xSlideEffectRight.xRenderComponent.xTransform = xSlideEffectRight.xTransform = xOwner.xTransform;
                Program.game._EffectMaster_AddEffect(xSlideEffectRight);

                // Same sheet, flipped horizontally, with its origin moved to the right edge (49,
                // 36) so it anchors on the opposite side.
                aniSlide = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/Slide/Effect"), new Vector2(49f, 36f), 4, 4, 50, 37, 0, 0, 100);
                aniSlide.enLoopSettings = Animation.LoopSettings.Looping;
                aniSlide.enCancelOptions = Animation.CancelOptions.IgnoreIfPlaying;
                aniSlide.enSpriteEffect = SpriteEffects.FlipHorizontally;

                xSlideEffectLeft = SortedAnimated.CreateChameleon(new Vector2(197f, 82f), aniSlide);
                xSlideEffectLeft.xRenderComponent.xTransform = xSlideEffectLeft.xTransform = xOwner.xTransform;
                Program.game._EffectMaster_AddEffect(xSlideEffectLeft);

                // Both slides start invisible; only the FlipperBouncing branch of OnUpdate makes
                // them visible.
                xSlideEffectRight.xRenderComponent.fAlpha = 0f;
                xSlideEffectLeft.xRenderComponent.fAlpha = 0f;
            }
            #endregion

            /// <summary>
            /// Spawns the first mini eye of a tail jump. Landings queue the owner for recall while
            /// iNumberOfMiniEyesToSpawn is positive. Here the new eye gets the remaining count
            /// minus one, this boss in both reference slots and the shared target list, and becomes
            /// the chain head. The counter then drops to 0 so later landings stop queuing the boss.
            /// </summary>
            public override void Recall()
            {
                if (enCurrentAction == Action.TailJumping)
                {
                    Enemy xMiniEye = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_MiniEye, v2EyeSpawnOrigin, xOwner.xCollisionComponent.ibitCurrentColliderLayer, 0f, false, Enemy.SpawnEffectType.None, new float[0]);
                    MiniBounceEyeV2AI xMiniEyeAI = xMiniEye.xBehaviour as MiniBounceEyeV2AI;
                    xMiniEyeAI.Initialize(iNumberOfMiniEyesToSpawn - 1, this, this, lv2AllJumpTargets);
                    xNextInJumpChain = xMiniEyeAI;
                    iNumberOfMiniEyesToSpawn = 0;
                }
            }

            /// <summary>
            /// Non-clients run Kill locally and send instruction 0 so clients run Kill too. Clients
            /// ignore their own death callback and wait for that instruction.
            /// </summary>
            public override void OnDeathOverride(AttackPhase xKillingAP)
            {
                if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Kill();
                    SendClientInstruction(0);
                }
            }

            public void RenderLaser(SpriteBatch spriteBatch)
            {
                if (enCurrentAction != Action.LaserPuzzleAttack) { return; }

                #region Get the laser path

                Vector2 v2Origin = rcEye.v2LastRenderPosition;
                Vector2 v2Target = v2LaserEndPoint;

                float fLaserWidth = 1f;

                List<Vector2> lv2Dots = Utility.BresenhamLine((int)v2Target.X, (int)v2Target.Y, (int)v2Origin.X, (int)v2Origin.Y);

                // Flicker factor: updates with iCounter % 4 of 0 or 1 use 0.2, the other two use
                // 1.0. For example counter 6 gives 6 % 4 = 2 and alpha 1.0, while counter 5 gives
                // 1 and alpha 0.2.
                float fAlphaMod = 0.2f + ((iCounter % 4) < 2 ? 0f : 0.8f);

                // Spawns three red heart particles per draw at random dots, jittered up to 8 px
                // and drifting at 0.5 along the beam angle. The countdown is decremented here in
                // the draw pass, so it counts draws rather than updates.
                if (iPrepareForLaunchCountdown > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Vector2 v2PointRand = lv2Dots[CAS.RandomInVisual.Next(lv2Dots.Count)];
                        
                        v2PointRand += (Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 8f );
                        _Effect_MovingAnimated effMove = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2PointRand, SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart, Utility.RadiansToVector2(fLaserPuzzleLookDir) * 0.5f, 20, 6, 0.98f));
                        effMove.xRenderComponent.fScale = 0.6f;
                        effMove.xRenderComponent.cColor = Color.Red;
                    }
                    iPrepareForLaunchCountdown--;
                }
                

                #endregion

                #region Watcher
                if (lv2Dots.Count >= 1)
                {
                    for (int i = 0; i < lv2Dots.Count; i++)
                    {
                        Color col = Color.Red;
                        spriteBatch.Draw(RenderMaster.txNoTex, lv2Dots[i] - Program.game.xCamera.v2TopLeft, null, col*fAlphaMod*0.7f, 0f, Vector2.Zero, fLaserWidth, SpriteEffects.None, 0);
                    }
                }
                // Stage 1 moves the origin up by 1 and then down by 2 from there, giving lines at
                // -1 and +1 px around the base line, so the aim line is 3 px tall.
                if (iLaserStage == 1)
                {
                    v2Origin.Y -= 1;
                    lv2Dots = Utility.BresenhamLine((int)v2Target.X, (int)v2Target.Y, (int)v2Origin.X, (int)v2Origin.Y);

                    if (lv2Dots.Count >= 1)
                    {
                        for (int i = 0; i < lv2Dots.Count; i++)
                        {
                            Color col = Color.Red;
                            spriteBatch.Draw(RenderMaster.txNoTex, lv2Dots[i] - Program.game.xCamera.v2TopLeft, null, col * fAlphaMod * 0.7f, 0f, Vector2.Zero, fLaserWidth, SpriteEffects.None, 0);
                        }
                    }

                    v2Origin.Y += 2;
                    lv2Dots = Utility.BresenhamLine((int)v2Target.X, (int)v2Target.Y, (int)v2Origin.X, (int)v2Origin.Y);

                    if (lv2Dots.Count >= 1)
                    {
                        for (int i = 0; i < lv2Dots.Count; i++)
                        {
                            Color col = Color.Red;
                            spriteBatch.Draw(RenderMaster.txNoTex, lv2Dots[i] - Program.game.xCamera.v2TopLeft, null, col * fAlphaMod * 0.7f, 0f, Vector2.Zero, fLaserWidth, SpriteEffects.None, 0);
                        }
                    }
                }
                else if (iLaserStage == 2)
                {
                    // While firing, the flicker alternates between 0.6 and 1.0 instead of 0.2 and
                    // 1.0.
                    fAlphaMod = 0.6f + ((iCounter % 4) < 2 ? 0f : 0.4f);

                    v2Origin.Y -= 1;
                    lv2Dots = Utility.BresenhamLine((int)v2Target.X, (int)v2Target.Y, (int)v2Origin.X, (int)v2Origin.Y);
                    if (lv2Dots.Count >= 1)
                    {
                        fLaserWidth = 1f;

                        // Width ladder: 12 px at full power, then 3 while the fade counter is 1 to
                        // 4, 2 while it is 5 to 8, and 1 beyond 8. For example a fade counter of 6
                        // draws width 2 for the core and 3 for the red glow.
                        int iLaserWidthChange = 12;
                        if (iLaserFadeOutCounter > 8)
                        {
                            iLaserWidthChange = 1;
                        }
                        else if (iLaserFadeOutCounter > 4)
                        {
                            iLaserWidthChange = 2;
                        }
                        else if (iLaserFadeOutCounter > 0)
                        {
                            iLaserWidthChange = 3;
                        }

                        // Once the puzzle timeline starts the fade at 1, the counter advances one
                        // step per draw.
                        if (iLaserFadeOutCounter > 0)
                        {
                            iLaserFadeOutCounter++;
                        }
                        // The red pass draws one pixel wider than the white core pass below it,
                        // both centred on each dot. The factor min(1, i / 60) dims the first 60
                        // entries of the dot list; for example entry 30 draws at half alpha and
                        // entry 60 onward at full.
                        for (int i = 0; i < lv2Dots.Count; i++)
                        {
                            fLaserWidth = Math.Min(1f, (float)i / 60);
                            
                            Color col = Color.Red;
                            spriteBatch.Draw(RenderMaster.txNoTex, lv2Dots[i] - Program.game.xCamera.v2TopLeft, null, col * fAlphaMod * fLaserWidth * 0.7f, 0f, Vector2.One / 2f, iLaserWidthChange + 1, SpriteEffects.None, 0);
                        }
                        for (int i = 0; i < lv2Dots.Count; i++)
                        {
                            fLaserWidth = Math.Min(1f, (float)i / 60);

                            Color col = Color.White;
                            spriteBatch.Draw(RenderMaster.txNoTex, lv2Dots[i] - Program.game.xCamera.v2TopLeft, null, col * fAlphaMod * fLaserWidth * 0.9f, 0f, Vector2.One / 2f, iLaserWidthChange, SpriteEffects.None, 0);
                        }

                    }
                }
                #endregion
            }

            #region Death Stuff
            /// <summary>
            /// Starts the death sequence once; later calls return at once. It removes combat
            /// colliders, makes movement colliders ghosts, cancels the current attack and stops
            /// syncing animation and position with the server. It then stops the music and both
            /// loop sounds, removes the slide effects, enters DYING with the counter at 0 and
            /// notifies xBagman.
            /// </summary>
            public void Kill()
            {
                if (bGonnaDie)
                {
                    return;
                }

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // On the server the "boss" entry is removed from the temporary connect guards.
                    Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("boss");
                }

                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

                xOwner.xAttackPhase.CancelPhase();

                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;

                bGonnaDie = true;

                Program.game.xSoundSystem.StopSong(true);
                if (this.cueLaserSpinLoop != null)
                {
                    this.cueLaserSpinLoop.Stop();
                    this.cueLaserSpinLoop = null;
                }
                if (this.cueDashLoop != null)
                {
                    this.cueDashLoop.Stop();
                    this.cueDashLoop = null;
                }
                if (xBodyAP != null)
                {
                    xBodyAP.UnregisterCurrent();
                }
                xSlideEffectLeft.bToBeDestroyed = true;
                xSlideEffectRight.bToBeDestroyed = true;

                enCurrentAction = Action.DYING;
                iCounter = 0;

                xBagman.OnInstruction((int)Bagmen.Ghostship_F3_EyeBossBagman.InstructionTypes.NotifyDeath, new float[0]);
            }
            #endregion

            #region Action Stuff
            /// <summary>
            /// Switches state and clears sSubAction; the network reader calls it before reading the
            /// sub action that replaces the cleared value.
            /// </summary>
            private void ChangeAction(Action enChangeTo)
            {
                enCurrentAction = enChangeTo;
                sSubAction = "";
            }

            /// <summary>
            /// Server-only broadcast of the current action, sub action and a counter-reset flag as
            /// message type 1. OnAdvancedNetworkMessage reads the fields back in exactly this
            /// order.
            /// </summary>
            private void SendAction(bool bResetCounter)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage msgOut = CreateMessage(false);
                    msgOut.Write((byte)1);
                    msgOut.Write((int)enCurrentAction);
                    msgOut.Write(sSubAction);
                    msgOut.Write(bResetCounter);

                    SendMessage(msgOut);
                }
            }
            #endregion

            #region Spell Creation Stuff
            /// <summary>
            /// Spawns a linear shockwave spell under the given id at the boss position, the same
            /// way on every network role. It hits Players and Neutrals with the boss's ATK as base
            /// damage and modifier 1.5, knocks back along v2Direction and crushes every guard
            /// except a perfect guard. It sends no network updates of its own.
            /// </summary>
            public void CreateShockwave(ushort iSpellID, Vector2 v2Direction, float fVelocity)
            {
                _EnemySpells_LinearShockwave xShockWave = null;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xShockWave = (_EnemySpells_LinearShockwave)(Program.game._EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes._EnemySkill_LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, new List<float> { fVelocity, v2Direction.X, v2Direction.Y }.ToArray()));
                }
                else
                {
                    xShockWave = (_EnemySpells_LinearShockwave)(Program.game._EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes._EnemySkill_LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, new List<float> { fVelocity, v2Direction.X, v2Direction.Y }.ToArray()));
                }
                xShockWave.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xShockWave.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xShockWave.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                xShockWave.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                xShockWave.xAttackPhasePlayer.xStats.fKnockBack = 30f;
                xShockWave.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Direction;
                xShockWave.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;

                // Doubles whatever lifetime the spell was created with.
                xShockWave.iDestroyAt *= 2;

                xShockWave.v2Direction = v2Direction;
                xShockWave.fVelocity = fVelocity;

                xShockWave.bSendNetworkUpdates = false;
            }
            #endregion

            /// <summary>
            /// For unshielded hits with effects enabled, spawns a hit spark attached to the
            /// transform of the entity that was hit. The spark is raised by the boss's virtual
            /// height and drawn 10 px higher.
            /// </summary>
            public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
            {
                if (!xAtColData.bShielded)
                {
                    if (Program.game.bEffectsOn)
                    {
                        IEffect eff = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                        eff.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                        eff.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                        eff.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
                    }
                }
            }

            #region Hitby effects
            /// <summary>
            /// Being hit lifts the aggro range to at least 500 without lowering a larger value.
            /// </summary>
            public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
            {
                base.OnHitByAttack(xAtColData, xAtPhase);
                fAggroDistance = Math.Max(fAggroDistance, 500f);
            }

            /// <summary>
            /// Handles wall contacts while dashing; every contact clears the body attack's hit
            /// list. A contact counts as a bounce when the Manhattan distance between travel
            /// direction and wall normal is at least 2. For example, direction (0, 1) against
            /// normal (0, -1) gives 0 + 2 = 2 and bounces, while a direction equal to the normal
            /// gives 0 and is ignored.
            /// </summary>
            public override void OnMovementCollision(CollisionData xCollisionData)
            {
                if (enCurrentAction == Action.FlipperBouncing)
                {
                    if(xBodyAP != null)
                    {
                        xBodyAP.lxHitEntities.Clear();              //Only once per bounce, please.
                    }
                    if (Math.Abs(v2RandMoveDir.X - xCollisionData.v2CollisionNormal.X) + Math.Abs(v2RandMoveDir.Y - xCollisionData.v2CollisionNormal.Y) >= 2f)
                    {
                        bHasHitFirstWallInBounce = true;

                        #region Wall Bounce Math
                        // Reflection: the reversed travel angle is mirrored across the normal's
                        // angle, new = normal - (old - normal). If the reversed travel direction
                        // lies 0.3 rad on one side of the normal, the new direction leaves 0.3 rad
                        // on the other side.
                        float fOldRad = Utility.Vector2ToRadiansReverse(-v2RandMoveDir);
                        float fColNormalRad = Utility.Vector2ToRadiansReverse(xCollisionData.v2CollisionNormal);
                        float fRadDiff = fOldRad - fColNormalRad;
                        float fNewRad = fColNormalRad - fRadDiff;

                        v2RandMoveDir = Utility.RadiansToVector2(fNewRad);
                        #endregion
                        CAS.Camera.SetShake(25);

                        

                        #region Shockwave Bounce Cloud

                        // Shockwave cloud: one along the normal plus pairs rotated by +/-pi/4 and
                        // +/-pi/2 (a spread of (pi/2)/2 per step), five in all. Speed is 3, or 4
                        // above difficulty 0, and each shockwave takes a fresh id from
                        // ISpellInstance.iIDPool.
                        if (bSpawnShockwavesOnBounce)
                        {
                            int iSplash = 2;
                            float fShockWaveBaseVelocity = 3 + (CAS.DifficultySetting > 0 ? 1 : 0);
                            
                            if (true)
                            {
                                ushort iNextSpellID = ISpellInstance.iIDPool++;
                                CreateShockwave(iNextSpellID, xCollisionData.v2CollisionNormal, fShockWaveBaseVelocity);
                            }

                            float fAngleSpread = (float)(Math.PI / 2d) / iSplash;
                            for (int i = 1; i <= iSplash; i++)
                            {
                                float fAngle = fAngleSpread * i;
                                Vector2 v2Left = Utility.RotateDirectionVector(xCollisionData.v2CollisionNormal, fAngle);
                                ushort iNextSpellID = ISpellInstance.iIDPool++;
                                CreateShockwave(iNextSpellID, v2Left, fShockWaveBaseVelocity);

                                Vector2 v2Right = Utility.RotateDirectionVector(xCollisionData.v2CollisionNormal, -fAngle);
                                ushort iNextSpellID2 = ISpellInstance.iIDPool++;
                                CreateShockwave(iNextSpellID2, v2Right, fShockWaveBaseVelocity);
                            }
                        }

                        #endregion

                        // A bounce only ends a round after 300 dash updates, and only against a
                        // wall whose normal has Y within 0.2 of 1. Then the loop sound stops. With
                        // rounds left a new scanning round starts; otherwise body damage is
                        // unregistered, a hop in place (target 1 px lower) begins from Chillin,
                        // the pupil follows the local player again and xBagman is told.
                        int iWallBoundceSafetyCounter = 300;
                        if (iCounter > iWallBoundceSafetyCounter && Math.Abs((xCollisionData.v2CollisionNormal.Y - 1f)) < 0.2f)
                        {
                            iWallBouncesUntilStop--;
                            if (this.cueDashLoop != null)
                            {
                                this.cueDashLoop.Stop();
                                this.cueDashLoop = null;
                            }
                            Program.game.xSoundSystem.PlayCue("EvilEye_DashHitWallLAST", xOwner.xTransform.v2Pos);
                            if (iWallBouncesUntilStop > 0)
                            {
                                GoIntoWallBouncing(3);
                            }
                            else
                            {
                                CAS.Camera.SetShake(35);
                                xBodyAP.UnregisterCurrent();
                                bOutJumping = true;
                                enCurrentAction = Action.Chillin;
                                iCounter = 0;
                                v2JumpOrigin = xOwner.xTransform.v2Pos;
                                v2JumpTarget = xOwner.xTransform.v2Pos + new Vector2(0f, 1f);
                                rcEye.xToFollow = CAS.LocalPlayer.xEntity.xTransform;
                                colIndependentBodyCollider.bIsActive = true;
                                xBagman.OnInstruction((int)Bagmen.Ghostship_F3_EyeBossBagman.InstructionTypes.NotifyWallBounceStop, new float[0]);

                                rcEye.fMaxRotationSpeed = 0.05f;

                                xSlideEffectRight.xRenderComponent.fAlpha = 0f;
                                xSlideEffectLeft.xRenderComponent.fAlpha = 0f;
                            }
                        }
                        else
                        {
                            // Any other bounce just plays the impact sound.
                            Program.game.xSoundSystem.PlayCue("EvilEye_DashHitWall", xOwner.xTransform.v2Pos);
                        }
                    }
                    
                }
            }
            #endregion

            #region Attack Stuff

            #region Laser Shot Attack
            /// <summary>
            /// Starts the volley in state 1 with all counters cleared, aiming at xPlayerLockedOnto.
            /// Non-clients first pick a random target, which also sends instruction 1. Instruction
            /// 2 follows, so clients enter the same pattern with the target already set.
            /// </summary>
            public void EnterLaserShotPattern(int iDifficulty)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    UpdateTarget();
                }

                iLaserShotState = 1;
                iLaserShotsFired = 0;
                iLaserShotLoop = 0;
                iLaserShotDifficulty = iDifficulty;
                xLaserShotTarget = xPlayerLockedOnto.xTransform;

                SendClientInstruction(2, iDifficulty);
            }

            /// <summary>
            /// Fires the yellow pupil laser toward v2Target and mirrors it with instruction 3,
            /// which also carries the current aim point so clients turn the pupil there. Build-up
            /// is lengthened by iExtraDelay: by default the worst client's frame delay capped at
            /// 16. That value is sent along so both sides add the same delay. v2Dir only sets the
            /// sideways knockback; clients pass (1, 0) because the direction is not sent.
            /// </summary>
            public void CreateMainEyeSmallLaserShot(Vector2 v2Target, Vector2 v2Dir, int iExtraDelay = -1)
            {
                if (iExtraDelay == -1)
                {
                    iExtraDelay = (int)Math.Min(16, CAS.FrameDelayOfWorstClient * 1f);
                }
                SendClientInstruction(3, v2Target.X, v2Target.Y, xLaserShotTarget.v2Pos.X, xLaserShotTarget.v2Pos.Y, iExtraDelay);

                xLaserShotWatcher = new ArbitraryLaser();
                xLaserShotWatcher.xOwner = xOwner;

                xLaserShotWatcher.v2Origin = rcEye.v2LastRenderPosition + new Vector2(0f, 3f);
                xLaserShotWatcher.v2Target = v2Target;
                xLaserShotWatcher.ibitColliderLayerForAttackPhase = 1;

                xLaserShotWatcher.enEffectAtLaserEnd = SortedAnimated.SortedAnimatedEffects.LaserEnd_BigRed;
                xLaserShotWatcher.bEndEffectIsOneShot = false;
                xLaserShotWatcher.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.None;
                xLaserShotWatcher.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(15, 13, Color.Yellow, Color.White);
                xLaserShotWatcher.xBuildUpLaserStyle = new ArbitraryLaser.LaserStyle(14, 12, Color.Red * 0.05f, Color.White * 0.15f);
                xLaserShotWatcher.iDisappearCompleteAt = 10;
                // Firing lasts 20 updates on difficulty 0 and 15 above it.
                xLaserShotWatcher.iLaserFiringTime = CAS.DifficultySetting == 0 ? 20 : 15;
                xLaserShotWatcher.iBuildupEndAt += iExtraDelay;
                xLaserShotWatcher.iCameraShake = 35;
                xLaserShotWatcher.fStartupEffects_MinDistance = 10f;
                xLaserShotWatcher.fStartupEffects_MaxDistance = 25f;
                xLaserShotWatcher.bAboveSorted = false;

                xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig);
                xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium);
                xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall);

                #region Attack Stats and effects
                xLaserShotWatcher.xAttackStats = new AttackStats();
                xLaserShotWatcher.xAttackStats.iBreakingPower = 9;
                xLaserShotWatcher.xAttackStats.fKnockBack = 35f;
                xLaserShotWatcher.xAttackStats.v2SideKnockbackOverride = v2Dir * 0.7f;
                // Damage is 100 plus the boss's ATK, magical, and crushes every guard including a
                // perfect guard. bNonDamaging copies the owner's flag so harmless bosses fire
                // harmless lasers.
                xLaserShotWatcher.xAttackStats.iBaseDamage = 100 + xOwner.xBaseStats.iBaseATK;
                xLaserShotWatcher.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                xLaserShotWatcher.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                xLaserShotWatcher.xAttackStats.enAttackType = AttackStats.Type.Magical;
                xLaserShotWatcher.xAttackStats.bKnockbackShieldRedistribution = false;
                xLaserShotWatcher.xAttackStats.bNonDamaging = xOwner.bNonDamaging;
                #endregion
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    xLaserShotWatcher.iClientDelayToCover = CAS.ClientDelayInFrames;
                }
                Program.game._EntityMaster_AddWatcher(xLaserShotWatcher, true);
            }

            /// <summary>
            /// Fires a green laser from a wall eye at v2Origin to v2Target and mirrors it with
            /// instruction 4. It shares the delay and damage rules of the pupil shot and picks its
            /// launcher sprite from where the origin sits. It also blocks nearby wall eyes for 120
            /// updates inside a 9 px sphere at the origin.
            /// </summary>
            public void CreateExtraLaserShot_Big(Vector2 v2Origin, Vector2 v2Target, int iExtraDelay = -1)
            {
                if (iExtraDelay == -1)
                {
                    iExtraDelay = (int)Math.Min(16, CAS.FrameDelayOfWorstClient * 1f);
                }
                SendClientInstruction(4, v2Origin.X, v2Origin.Y, v2Target.X, v2Target.Y, iExtraDelay);

                int iWidth = 13;

                ArbitraryLaser xLaserWatcher1 = new ArbitraryLaser();
                xLaserWatcher1.xOwner = xOwner;

                xLaserWatcher1.v2Origin = v2Origin;
                Vector2 v2Dir = Utility.Normalize(v2Target - v2Origin);
                xLaserWatcher1.v2Target = v2Target;
                xLaserWatcher1.ibitColliderLayerForAttackPhase = 1;

                xLaserWatcher1.enEffectAtLaserEnd = SortedAnimated.SortedAnimatedEffects.LaserEnd_SmallGreen;
                xLaserWatcher1.bEndEffectIsOneShot = false;
                xLaserWatcher1.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.None;
                xLaserWatcher1.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(iWidth, iWidth-2, GreenLaserColor, Color.White);
                xLaserWatcher1.xBuildUpLaserStyle = new ArbitraryLaser.LaserStyle(iWidth - 1, iWidth - 3, Color.Red * 0.05f, Color.White * 0.15f);
                xLaserWatcher1.iDisappearCompleteAt = 10;
                xLaserWatcher1.iLaserFiringTime = 30;
                xLaserWatcher1.iBuildupEndAt += iExtraDelay;
                // Origins above Y 164 draw above sorted sprites; the same threshold picks the
                // launcher sprite below.
                xLaserWatcher1.bAboveSorted = (xLaserWatcher1.v2Origin.Y < 164f);
                xLaserWatcher1.fStartupEffects_MinDistance = 10f;
                xLaserWatcher1.fStartupEffects_MaxDistance = 25f;

                xLaserWatcher1.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig);
                xLaserWatcher1.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium);
                xLaserWatcher1.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall);

                // Only the first big laser of a volley gets the firing sound; state 3 of the
                // volley clears the flag again.
                if (!bBigLaserWatcherSoundSet)
                {
                    xLaserWatcher1.sPlaySoundOnFire = "EvilEye_LaserFireFirst";
                    bBigLaserWatcherSoundSet = true;
                }

                #region Attack Stats and effects
                xLaserWatcher1.xAttackStats = new AttackStats();
                xLaserWatcher1.xAttackStats.iBreakingPower = 9;
                xLaserWatcher1.xAttackStats.fKnockBack = 35f;
                xLaserWatcher1.xAttackStats.v2SideKnockbackOverride = v2Dir * 0.7f;
                xLaserWatcher1.xAttackStats.iBaseDamage = 100 + xOwner.xBaseStats.iBaseATK;
                xLaserWatcher1.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                xLaserWatcher1.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                xLaserWatcher1.xAttackStats.enAttackType = AttackStats.Type.Magical;
                xLaserWatcher1.xAttackStats.bKnockbackShieldRedistribution = false;
                xLaserWatcher1.xAttackStats.bNonDamaging = xOwner.bNonDamaging;
                #endregion

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    xLaserWatcher1.iClientDelayToCover = CAS.ClientDelayInFrames;
                }

                // Launcher sprite: below Y 164 a side eye, on the right when X is past 320 (placed
                // 12 px right) and on the left otherwise (14 px left). Otherwise a top eye sits at
                // the origin. An origin at exactly Y 164 gets the top eye but does not draw above
                // sorted.
                SortedAnimated effBallStart=null;
                if (xLaserWatcher1.v2Origin.Y > 164f)
                {
                    if (xLaserWatcher1.v2Origin.X > 320f)
                    {
                        effBallStart = Program.game._EffectMaster_AddEffect(new SortedAnimated(xLaserWatcher1.v2Origin + new Vector2(12f, 0f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_SideLaserEye_RightSide));
                    }
                    else
                    {
                        effBallStart = Program.game._EffectMaster_AddEffect(new SortedAnimated(xLaserWatcher1.v2Origin - new Vector2(14f, 0f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_SideLaserEye_LeftSide));
                    }
                }
                else
                {
                    effBallStart = Program.game._EffectMaster_AddEffect(new SortedAnimated(xLaserWatcher1.v2Origin + new Vector2(0f, 0f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_TopLaserEye));
                }
                xLaserWatcher1.xThingThatIsFiring = effBallStart;
                // The launcher plays animation steps 1, 3 and 5 for prepare, fire and end, and its
                // prepare animation starts 28 updates before the laser fires.
                xLaserWatcher1.iAnimationForPrepareFire = 1;
                xLaserWatcher1.iAnimationForFiring = 3;
                xLaserWatcher1.iAnimationForEnd = 5;
                xLaserWatcher1.iStartPrepareFireAnimationXFramesBeforeFire = 28;

                xBagman.xWallOfEyes.BlockEyes(120,null, new SphereCollider(9f, xLaserWatcher1.v2Origin, 0f));

                Program.game._EntityMaster_AddWatcher(xLaserWatcher1, true);
            }

            /// <summary>
            /// Red, narrower variant for the four bit laser sites, mirrored with instruction 5
            /// including the site index. Sites 0 and 1 draw above sorted sprites. It sets
            /// iStartWaitEndAt to 30 and starts its prepare animation 56 updates before firing.
            /// Unlike the big laser, it does not block wall eyes.
            /// </summary>
            public void CreateExtraLaserShot_Small(Vector2 v2Origin, Vector2 v2Target, int iBitSite, int iExtraDelay=-1)
            {
                if (iExtraDelay == -1)
                {
                    iExtraDelay = (int)Math.Min(16, CAS.FrameDelayOfWorstClient * 1f);
                }
                SendClientInstruction(5, v2Origin.X, v2Origin.Y, v2Target.X, v2Target.Y, iBitSite, iExtraDelay);

                int iWidth = 9;

                ArbitraryLaser xLaserWatcher1 = new ArbitraryLaser();
                xLaserWatcher1.xOwner = xOwner;

                xLaserWatcher1.v2Origin = v2Origin;
                Vector2 v2Dir = Utility.Normalize(v2Target - v2Origin);
                xLaserWatcher1.v2Target = v2Target;
                xLaserWatcher1.ibitColliderLayerForAttackPhase = 1;

                xLaserWatcher1.enEffectAtLaserEnd = SortedAnimated.SortedAnimatedEffects.LaserEnd_SmallRed;
                xLaserWatcher1.bEndEffectIsOneShot = false;
                xLaserWatcher1.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.None;
                xLaserWatcher1.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(iWidth, iWidth - 1, Color.Red, Color.White);
                xLaserWatcher1.xBuildUpLaserStyle = new ArbitraryLaser.LaserStyle(iWidth - 1, iWidth - 2, Color.Red * 0.05f, Color.White * 0.15f);
                xLaserWatcher1.iDisappearCompleteAt = 10;
                xLaserWatcher1.iLaserFiringTime = 30;
                xLaserWatcher1.iStartWaitEndAt = 30;
                xLaserWatcher1.iBuildupEndAt += iExtraDelay;
                xLaserWatcher1.bAboveSorted = iBitSite < 2;
                xLaserWatcher1.fStartupEffects_MinDistance = 10f;
                xLaserWatcher1.fStartupEffects_MaxDistance = 25f;

                xLaserWatcher1.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig);
                xLaserWatcher1.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium);
                xLaserWatcher1.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall);

                if (!bSmallLaserWatcherSoundSet)
                {
                    xLaserWatcher1.sPlaySoundOnFire = "EvilEye_LaserFireSecond";
                    bSmallLaserWatcherSoundSet = true;
                }

                #region Attack Stats and effects
                xLaserWatcher1.xAttackStats = new AttackStats();
                xLaserWatcher1.xAttackStats.iBreakingPower = 9;
                xLaserWatcher1.xAttackStats.fKnockBack = 35f;
                xLaserWatcher1.xAttackStats.v2SideKnockbackOverride = v2Dir * 0.7f;
                xLaserWatcher1.xAttackStats.iBaseDamage = 100 + xOwner.xBaseStats.iBaseATK;
                xLaserWatcher1.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                xLaserWatcher1.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                xLaserWatcher1.xAttackStats.enAttackType = AttackStats.Type.Magical;
                xLaserWatcher1.xAttackStats.bKnockbackShieldRedistribution = false;
                xLaserWatcher1.xAttackStats.bNonDamaging = xOwner.bNonDamaging;
                #endregion

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    xLaserWatcher1.iClientDelayToCover = CAS.ClientDelayInFrames;
                }

                SortedAnimated effBallStart = null;
                if (xLaserWatcher1.v2Origin.Y > 164f)
                {
                    if (xLaserWatcher1.v2Origin.X > 320f)
                    {
                        effBallStart = Program.game._EffectMaster_AddEffect(new SortedAnimated(xLaserWatcher1.v2Origin + new Vector2(12f, 0f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_SideLaserEye_RightSide));
                    }
                    else
                    {
                        effBallStart = Program.game._EffectMaster_AddEffect(new SortedAnimated(xLaserWatcher1.v2Origin - new Vector2(14f, 0f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_SideLaserEye_LeftSide));
                    }
                }
                else
                {
                    effBallStart = Program.game._EffectMaster_AddEffect(new SortedAnimated(xLaserWatcher1.v2Origin + new Vector2(0f, 0f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_TopLaserEye));
                }
                xLaserWatcher1.xThingThatIsFiring = effBallStart;
                xLaserWatcher1.iAnimationForPrepareFire = 1;
                xLaserWatcher1.iAnimationForFiring = 3;
                xLaserWatcher1.iAnimationForEnd = 5;
                xLaserWatcher1.iStartPrepareFireAnimationXFramesBeforeFire = 56;

                Program.game._EntityMaster_AddWatcher(xLaserWatcher1, true);
            }
            #endregion

            #region Bouncing Spike Shot

            /// <summary>
            /// Fires the laser used while hopping and mirrors every argument with instruction 11 so
            /// clients build the same laser. The pupil turns slowly toward v2EyeLook. bEnoughAbove
            /// true means the origin was moved off the pupil, so the laser is not kept on it and
            /// draws below sorted sprites. Build-up is 40 updates plus the delay, firing lasts 10,
            /// and hits force a short stun.
            /// </summary>
            public void BouncingLaserShot(bool bEnoughAbove, Vector2 v2EyeLook, Vector2 v2Origin, Vector2 v2Target, Vector2 v2Dir, int iExtraDelay = -1)
            {
                if (iExtraDelay == -1)
                {
                    iExtraDelay = (int)Math.Min(16, CAS.FrameDelayOfWorstClient * 1f);
                }

                Program.game.xSoundSystem.PlayCue("EvilEye_LaserCharge_Jumping", xOwner.xTransform);
                SendClientInstruction(11, bEnoughAbove ?1 :0, v2EyeLook.X, v2EyeLook.Y, v2Origin.X , v2Origin.Y, v2Target.X , v2Target.Y, v2Dir.X , v2Dir.Y, iExtraDelay);

                rcEye.xToFollow = new TransformComponent(v2EyeLook);
                rcEye.fMaxRotationSpeed = 0.05f;

                if (!bEnoughAbove)
                {
                    bChillLaserFiredFromEye = true;
                }
                else
                {
                    bChillLaserFiredFromEye = false;
                }

                xLaserShotWatcher = new ArbitraryLaser();
                xLaserShotWatcher.xOwner = xOwner;

                xLaserShotWatcher.v2Origin = v2Origin;
                xLaserShotWatcher.v2Target = v2Target;

                xLaserShotWatcher.ibitColliderLayerForAttackPhase = 1;

                xLaserShotWatcher.enEffectAtLaserEnd = SortedAnimated.SortedAnimatedEffects.LaserEnd_BigRed;
                xLaserShotWatcher.bEndEffectIsOneShot = false;
                xLaserShotWatcher.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.None;
                xLaserShotWatcher.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(15, 13, Color.Yellow, Color.White);
                xLaserShotWatcher.xBuildUpLaserStyle = new ArbitraryLaser.LaserStyle(14, 12, Color.Red * 0.05f, Color.White * 0.15f);
                xLaserShotWatcher.iDisappearCompleteAt = 10;
                xLaserShotWatcher.iLaserFiringTime = 10;
                xLaserShotWatcher.bAboveSorted = bChillLaserFiredFromEye;
                xLaserShotWatcher.iCameraShake = 35;
                xLaserShotWatcher.iBuildupEndAt = 40 + iExtraDelay;
                xLaserShotWatcher.fStartupEffects_MinDistance = 10f;
                xLaserShotWatcher.fStartupEffects_MaxDistance = 25f;

                xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig);
                xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium);
                xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall);

                xLaserShotWatcher.sPlaySoundOnFire = "EvilEye_LaserFire_Jumping";
                xLaserShotWatcher.bSoundIsInterface = false;
                #region Attack Stats and effects
                xLaserShotWatcher.xAttackStats = new AttackStats();
                xLaserShotWatcher.xAttackStats.iBreakingPower = 9;
                xLaserShotWatcher.xAttackStats.fKnockBack = 35f;
                xLaserShotWatcher.xAttackStats.bForceShortStunTime = true;
                xLaserShotWatcher.xAttackStats.v2SideKnockbackOverride = v2Dir * 0.7f;
                xLaserShotWatcher.xAttackStats.iBaseDamage = 100 + xOwner.xBaseStats.iBaseATK;
                xLaserShotWatcher.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                xLaserShotWatcher.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                xLaserShotWatcher.xAttackStats.enAttackType = AttackStats.Type.Magical;
                xLaserShotWatcher.xAttackStats.bKnockbackShieldRedistribution = false;
                xLaserShotWatcher.xAttackStats.bNonDamaging = xOwner.bNonDamaging;
                #endregion

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    xLaserShotWatcher.iClientDelayToCover = CAS.ClientDelayInFrames;
                }

                Program.game._EntityMaster_AddWatcher(xLaserShotWatcher, true);

            }

            #endregion

            #endregion

            /// <summary>
            /// Reads server messages. Type 0 carries the locked target actor and falls back to
            /// Chillin with a counter reset when that actor is null. Type 1 mirrors SendAction,
            /// reading action, sub action and reset flag in that order; the sub action read after
            /// ChangeAction replaces the value it cleared.
            /// </summary>
            public override void OnAdvancedNetworkMessage(InMessage msg)
            {
                byte byChangeType = msg.ReadByte();

                if (byChangeType == 0)
                {
                    xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                    if (xPlayerLockedOnto == null)
                    {
                        ChangeAction(Action.Chillin);
                        iCounter = 0;
                    }
                }
                else if (byChangeType == 1)
                {
                    Action enActionNext = (Action)msg.ReadInt32();
                    ChangeAction(enActionNext);
                    sSubAction = msg.ReadString();

                    bool bResetCounter = msg.ReadBoolean();
                    if (bResetCounter)
                    {
                        iCounter = 0;
                    }
                }
            }

            /// <summary>
            /// Replays server decisions by id. 0 Kill; 1 lock onto a player (local if unknown); 2
            /// start volley; 3 pupil shot and state 2; 4 and 5 big and small extra lasers; 6 finale
            /// seed and delay; 7 wall bouncing; 8 chill laser hops; 9 laser spin; 10 hop origin and
            /// target; 11 hop laser; 12 pupil tracks shot target; 13 spin start with seed.
            /// Parameters arrive as floats and are cast back.
            /// </summary>
            public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
            {
                if (byInstructionID == 0)
                {
                    Kill();
                }
                if (byInstructionID == 1)
                {
                    byte byPlayerNumber = (byte)afParams[0];

                    PlayerView target = Program.game._Player_GetPlayerViewByNumber(byPlayerNumber, true);
                    if (target == null)
                    {
                        target = CAS.LocalPlayer;
                    }

                    xPlayerLockedOnto = target.xEntity;
                }
                if (byInstructionID == 2)
                {
                    int iDifficulty = (int)afParams[0];
                    EnterLaserShotPattern(iDifficulty);
                }
                if (byInstructionID == 3)
                {
                    // The client moves to state 2 itself, because its own state 1 only tracks the
                    // target and never fires; the server has already made that transition.
                    iLaserShotState = 2;
                    iLaserShotLoop = 0;

                    rcEye.xToFollow = new TransformComponent(new Vector2(afParams[2], afParams[3]));

                    CreateMainEyeSmallLaserShot(new Vector2(afParams[0], afParams[1]), new Vector2(1f, 0f), (int)afParams[4]);
                }
                if (byInstructionID == 4)
                {
                    CreateExtraLaserShot_Big(new Vector2(afParams[0], afParams[1]), new Vector2(afParams[2], afParams[3]), (int)afParams[4]);
                }
                if (byInstructionID == 5)
                {
                    CreateExtraLaserShot_Small(new Vector2(afParams[0], afParams[1]), new Vector2(afParams[2], afParams[3]), (int)afParams[4], (int)afParams[5]);
                }
                if (byInstructionID == 6)
                {
                    randLaserShotEndFiesta = new Random((int)afParams[0]);
                    iExtraDelayForLaserShotEndFiesta = (int)afParams[1];

                    // Instructions 6 and 7 set iClientDelayToCover, so OnClientUpdate runs extra
                    // catch-up updates to close the gap to the server.
                    iClientDelayToCover = CAS.ClientDelayInFrames;
                }
                if (byInstructionID == 7)
                {
                    GoIntoWallBouncing((int)afParams[0], afParams[1] == 1f);
                    v2TargetForWallBounceLook = new Vector2(afParams[2], afParams[3]);
                    iClientDelayToCover = CAS.ClientDelayInFrames;
                }
                if (byInstructionID == 8)
                {
                    GoIntoChillLaserBounce((int)afParams[0], (int)afParams[1]);
                }
                if (byInstructionID == 9)
                {
                    GoIntoLaserSpin();
                }
                if (byInstructionID == 10)
                {
                    iCounter = 0;
                    // The counter resets so the client's hop restarts in step with the server's
                    // new hop.
                    this.v2JumpOrigin = new Vector2(afParams[0], afParams[1]);
                    this.v2JumpTarget = new Vector2(afParams[2], afParams[3]);
                }
                if (byInstructionID == 11)
                {
                    this.BouncingLaserShot(afParams[0] == 1f,
                                           new Vector2(afParams[1], afParams[2]),
                                           new Vector2(afParams[3], afParams[4]),
                                           new Vector2(afParams[5], afParams[6]),
                                           new Vector2(afParams[7], afParams[8]),
                                           (int)afParams[9]);
                }
                if (byInstructionID == 12)
                {
                    this.rcEye.xToFollow = this.xLaserShotTarget;
                    this.rcEye.fMaxRotationSpeed = 0.15f;
                }
                if (byInstructionID == 13)
                {
                    // Mirrors the server reaching the spin point: shooting starts from counter 0
                    // with the same seeded random, and the startup sound plays locally.
                    this.enCurrentAction = Action.MidSpinLaserHell_Shooting;
                    this.bOutJumping = false;
                    this.iCounter = 0;
                    this.randLaserHell = new Random((int)afParams[0]);
                    SoundSystem.CueWrapper spinLoopStart = Program.game.xSoundSystem.PlayCue("EvilEye_SpinningLaserStartup", this.xOwner, false, false);
                    Program.game.xSoundSystem.RegisterAsPausable(spinLoopStart);

                }
            }

            /// <summary>
            /// Animation events carry an ExternalAnimationCallbacks value as a float, compared
            /// against each enum value in turn. QuadrupleOrbSplitPositionChange also reads
            /// afAlterableValues[1].
            /// </summary>
            public override void OnAnimationCallback(AnimationInstruction xIns)
            {
                if (xIns.xEvent.afAlterableValues[0] == (float)ExternalAnimationCallbacks.StopFightCutscene)
                {
                    // Landing in the socket leaves the eye closed; any other end of the cutscene
                    // opens it. Either way the boss returns to Chillin.
                    if (enCurrentAction == Action.JumpinIntoSocket)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationsKey.Idle_Closed);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationsKey.Idle_Open);
                    }

                    enCurrentAction = Action.Chillin;
                }
                else if (xIns.xEvent.afAlterableValues[0] == (float)ExternalAnimationCallbacks.BounceJumpLand)
                {
                    if (enCurrentAction == Action.JumpinIntoSocket)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationsKey.Idle_Closed);
                        enCurrentAction = Action.Chillin;
                    }
                    else
                    {
                        // Landing blast: a circular explosion whose default colliders are
                        // discarded. They are replaced by a clone of the first hitbox, grown by 10
                        // wide and 12 tall, using a layer mask built from 11. The attack phase is
                        // then re-registered so the new collider is the one that hits.
                        _EnemySpells_ArbitraryCircularExplosion xExplo = Program.game._Spells_CreateArbitraryCircularExplosion(xOwner.xTransform.v2Pos, 1f, 100, 30, xOwner, Utility.CreateIntMask(new int[1] { 11 }));
                        xExplo.xAttackPhasePlayer.lxCurrentColliders.Clear();
                        xExplo.xAttackPhasePlayer.UnregisterCurrent();

                        BoxCollider colAddendum = (BoxCollider)((BoxCollider)xOwner.xCollisionComponent.lxHitboxColliders[0]).Clone(xOwner.xTransform);
                        colAddendum.iWidth += 10;
                        colAddendum.iHeight += 12;

                        colAddendum.xAttackPhase = xExplo.xAttackPhasePlayer;
                        colAddendum.ibitLayers = Utility.CreateIntMask(new int[1] { 11 });

                        xExplo.xAttackPhasePlayer.lxCurrentColliders.Add(colAddendum);

                        xExplo.xAttackPhasePlayer.RegisterCurrent();

                        if (bSpawnGhostSpawnerEyeOnLand)
                        {
                            // The crate starts at (127, 110), spawns a ghost every 90 updates and
                            // uses iMaxRandomWidthInSkulls 17.
                            GhostSpawningCrateArchetype eyeSpawner = (GhostSpawningCrateArchetype)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GhostSpawningCrateArchetype, xOwner.xTransform.v2Pos);
                            eyeSpawner.v2StartPos = new Vector2(127f, 110f);
                            eyeSpawner.iMaxRandomWidthInSkulls = 17;
                            eyeSpawner.iSpawnGhostEvery = 90;
                        }
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == (float)ExternalAnimationCallbacks.DisplayQuadrupleOrbSplit)
                {
                    #region Display the split pupils
                    // Colours are shuffled so each pupil slot gets a random colour. The sheet is
                    // picked by name, and any colour other than red, blue or green falls back to
                    // Yellow. Index 0 sits up-left (-13, -34), index 1 up-right (13, -34), and any
                    // later index below centre (0, -16).
                    this.xBagman.lcolListOfChosenColors = Utility.RandomizeList<Color>(this.xBagman.lcolListOfChosenColors, CAS.RandomInVisual);

                    for (int i = 0; i < this.xBagman.lcolListOfChosenColors.Count; i++)
                    {
                        string sColor = "Yellow";
                        if (this.xBagman.lcolListOfChosenColors[i] == Color.Red)
                        {
                            sColor = "Red";
                        }
                        else if (this.xBagman.lcolListOfChosenColors[i] == Color.Blue)
                        {
                            sColor = "Blue";
                        }
                        else if (this.xBagman.lcolListOfChosenColors[i] == Color.Green)
                        {
                            sColor = "Green";
                        }

                        Vector2 v2Offset;
                        if (i == 0)
                        {
                            v2Offset = xOwner.xTransform.v2Pos + new Vector2(-13f, -34f);
                        }
                        else if (i == 1)
                        {
                            v2Offset = xOwner.xTransform.v2Pos + new Vector2(13f, -34f);
                        }
                        else
                        {
                            v2Offset = xOwner.xTransform.v2Pos + new Vector2(0f, -16f);
                        }

                        // Idle_Closed plays once and clamps; Idle_Open plays itself again at its
                        // end. Once the blast switches the pupils to Idle_Open they keep cycling
                        // until removed.
                        Dictionary<ushort, Animation> dixAnis = new Dictionary<ushort, Animation>();
                        dixAnis[(ushort)AnimationsKey.Idle_Closed] = new Animation((ushort)AnimationsKey.Idle_Closed, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/Split/" + sColor), new Vector2(10f, 10f), 4, 2, 19, 19, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[0]);
                        dixAnis[(ushort)AnimationsKey.Idle_Open] = new Animation((ushort)AnimationsKey.Idle_Open, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/Split/" + sColor), new Vector2(10f, 10f), 4, 2, 19, 19, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                            new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), 
                                new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { (float)AnimationsKey.Idle_Open })) });

                        // lxSplitPupils[i] relies on the list being empty when the callback
                        // starts, which QuadrupleOrbSplitRemove ensures. Each effect is
                        // unregistered from normal rendering and added to the body's chain render,
                        // so it draws together with the body.
                        lxSplitPupils.Add(Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Offset, (ushort)AnimationsKey.Idle_Closed, dixAnis)));
                        lxSplitPupils[i].bDestroyAtEnd = false;
                        lxSplitPupils[i].xRenderComponent.Unregister();
                        xOwner.xRenderComponent.lxChainRender.Add(lxSplitPupils[i].xRenderComponent);
                        lxSplitPupils[i].xRenderComponent.bRegistered = true;
                    }
                    #endregion

                    // The split starts the colour laser timeline in OnUpdate from counter 0.
                    enCurrentAction = Action.ColorLaser_ChargeAndFire;
                    iCounter = 0;
                }
                else if (xIns.xEvent.afAlterableValues[0] == (float)ExternalAnimationCallbacks.DisplayQuadrupleOrbLastMoment)
                {
                    #region Create Wall Of Eyes
                    // A fresh dummy entity owns this block of wall eyes. Each laser eye is shown
                    // and restarted on Normal, and its area is blocked by three spheres at offsets
                    // (22, 23), (33, 23) and (46, 23) from the eye's position.
                    xDummyToDestroyAtColorLaserEnd = new IEntity();
                    foreach (SortedAnimated eye in this.xBagman.lxLaserEyes)
                    {
                        eye.xRenderComponent.fAlpha = 1f;
                        ((AnimatedRenderComponent)eye.xRenderComponent).SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Normal, Animation.CancelOptions.RestartIfPlaying);
                        this.xBagman.xWallOfEyes.BlockEyes(0,
                                                               this.xDummyToDestroyAtColorLaserEnd,
                                                               new SphereCollider(16f, eye.xTransform.v2Pos + new Vector2(33f, 23f), 0f),
                                                               new SphereCollider(15f, eye.xTransform.v2Pos + new Vector2(22f, 23f), 0f),
                                                               new SphereCollider(15f, eye.xTransform.v2Pos + new Vector2(46f, 23f), 0f));
                    }
                    if (this.bUseSideEyesForColorLaser)
                    {
                        foreach (SortedAnimated eye in this.xBagman.lxLaserEyesSide)
                        {
                            eye.xRenderComponent.fAlpha = 1f;
                            ((AnimatedRenderComponent)eye.xRenderComponent).SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Normal, Animation.CancelOptions.RestartIfPlaying);
                        }
                    }
                    #endregion
                }
                else if (xIns.xEvent.afAlterableValues[0] == (float)ExternalAnimationCallbacks.QuadrupleOrbSplitPositionChange)
                {
                    // afAlterableValues[1] selects a pose. Values 0 to 3 spread the pupils further
                    // apart step by step; for example pose 3 puts the top pair at (+/-17, -38) and
                    // the lower one at (0, -12). Any other value pulls them close at (+/-7, -27)
                    // and (0, -22).
                    float fPositionIndex = xIns.xEvent.afAlterableValues[1];

                    for (int i = 0; i < this.lxSplitPupils.Count; i++)
                    {
                        Vector2 v2Offset;
                        if (i == 0)
                        {
                            v2Offset = xOwner.xTransform.v2Pos + new Vector2(-13f, -34f);
                        }
                        else if (i == 1)
                        {
                            v2Offset = xOwner.xTransform.v2Pos + new Vector2(13f, -34f);
                        }
                        else
                        {
                            v2Offset = xOwner.xTransform.v2Pos + new Vector2(0f, -16f);
                        }

                        if (fPositionIndex == 0f)
                        {
                            if (i == 0)
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(-14f, -35f);
                            }
                            else if (i == 1)
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(14f, -35f);
                            }
                            else
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(0f, -15f);
                            }
                        }
                        else if (fPositionIndex == 1f)
                        {
                            if (i == 0)
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(-16f, -37f);
                            }
                            else if (i == 1)
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(16f, -37f);
                            }
                            else
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(0f, -13f);
                            }
                        }
                        else if (fPositionIndex == 2f)
                        {
                            if (i == 0)
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(-16f, -37f);
                            }
                            else if (i == 1)
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(16f, -37f);
                            }
                            else
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(0f, -13f);
                            }
                        }
                        else if (fPositionIndex == 3f)
                        {
                            if (i == 0)
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(-17f, -38f);
                            }
                            else if (i == 1)
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(17f, -38f);
                            }
                            else
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(0f, -12f);
                            }
                        }
                        else
                        {
                            if (i == 0)
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(-7f, -27f);
                            }
                            else if (i == 1)
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(7f, -27f);
                            }
                            else
                            {
                                v2Offset = xOwner.xTransform.v2Pos + new Vector2(0f, -22f);
                            }
                        }

                        this.lxSplitPupils[i].xTransform.SetBoth(v2Offset);
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == (float)ExternalAnimationCallbacks.QuadrupleOrbSplitRemove)
                {
                    // Destroys the split pupils, removes their renderers from the body's chain and
                    // empties the list, which the next split relies on.
                    foreach (SortedAnimated anim in this.lxSplitPupils)
                    {
                        anim.bToBeDestroyed = true;
                        xOwner.xRenderComponent.lxChainRender.Remove(anim.xRenderComponent);
                    }
                    this.lxSplitPupils.Clear();
                }
                else if (xIns.xEvent.afAlterableValues[0] == (float)ExternalAnimationCallbacks.DisplayEndCutsceneJumpAnimation)
                {
                    // Plays the jump-out effect as a separate chameleon whose animation jumps to
                    // frame 18 at its start, drawn at virtual height -120. It then hands over to
                    // the JumpingOut_End shadow handling in OnUpdate.
                    Dictionary<ushort, Animation> dixAnis = new Dictionary<ushort, Animation>();
                    dixAnis[(ushort)AnimationsKey.Idle_Closed] = new Animation((ushort)AnimationsKey.Idle_Closed, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/JumpOut/Start"), new Vector2(73f, 79f), 4, 20, 146, 88, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[0]), 
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 18f })) });

                    SortedAnimated effJump = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, (ushort)AnimationsKey.Idle_Closed, dixAnis));
                    effJump.bDestroyAtEnd = false;
                    effJump.xRenderComponent.fVirtualHeight = -120f;

                    this.enCurrentAction = Action.JumpingOut_End;
                }
                else if (xIns.xEvent.afAlterableValues[0] == (float)ExternalAnimationCallbacks.JumpingOutEnd_TurnVisibleGoForJump)
                {
                    // Removes the HP floor by setting it to -1 and shows the pupil. The pupil's
                    // stencil is taken from the Jump_Closed animation, with offset (-40, -69) and
                    // a 37 px half width to fit the jump sprite.
                    xOwner.xBaseStats.fHPCantGoBelow = -1f;
                    rcEye.fAlpha = 1f;
                    rcEye.fTargetYMod = 0f;

                    // If a scanning round is already active, the pupil keeps looking at the scan
                    // target instead of the player.
                    if (enCurrentAction != Action.FlipperBouncing_Scanning)
                    {
                        rcEye.xToFollow = CAS.LocalPlayer.xEntity.xTransform;
                    }

                    rcEye.txStencilTexture = xOwner.xRenderComponent.dixAnimations[(ushort)AnimationsKey.Jump_Closed].txTwilightTexture;
                    rcEye.v2OffsetToTopleftStencil = -(new Vector2(40f, 69f));
                    rcEye.fHalfWidth = 37f;
                    rcEye.v2CenterAdjustmentForTrackingPurposes = -rcEye.v2EyeCenterOffset;

                    // The body moves by (1, 15), the same offset JumpingOut_End gave the shadow,
                    // and the shadow offset is reset to zero.
                    xOwner.xTransform.v2Pos += new Vector2(1f, 15f);

                    rcShadow.v2OffsetRenderPos = Vector2.Zero;

                    // Only non-clients start the bouncing; clients receive it through instruction
                    // 7. The hop vectors are then set for a 10 px downward hop from the new
                    // position.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        GoIntoWallBouncing(3);
                    }

                    v2JumpDirection = new Vector2(0f, 1f);
                    v2JumpOrigin = xOwner.xTransform.v2Pos;
                    v2JumpTarget = v2JumpOrigin + v2JumpDirection * 10f;
                    iCounter = 0;
                }
                else if (xIns.xEvent.afAlterableValues[0] == (float)ExternalAnimationCallbacks.DisableGhostiness)
                {
                    // Makes the boss solid again and creates the body attack once: a 60 by 11 box
                    // with layer mask 1 hitting Players and Neutrals for 20 plus ATK physical
                    // damage. It only becomes active when a dash registers it.
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                    colIndependentBodyCollider.bIsActive = true;

                    if(xBodyAP == null)
                    {
                        xBodyAP = new AttackPhase(this.xOwner);
                        xBodyAP.lenLayers.Add(Collider.ColliderLayers.Players);
                        xBodyAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);

                        Vector2 v2ColOffset = new Vector2(0f, 0f);
                        BoxCollider bxAttack = new BoxCollider(60, 11, 0f, v2ColOffset, xOwner.xTransform, xParent: xOwner);
                        xBodyAP.lxCurrentColliders.Add(bxAttack);
                        bxAttack.xAttackPhase = xBodyAP;
                        bxAttack.bIsLarge = false;
                        bxAttack.bIsFlying = false;
                        bxAttack.ibitLayers = 1;

                        xBodyAP.xStats.iBreakingPower = 9;
                        xBodyAP.xStats.fKnockBack = 35f;
                        xBodyAP.xStats.iBaseDamage = 20 + xOwner.xBaseStats.iBaseATK;
                        xBodyAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                        xBodyAP.xStats.enAttackType = AttackStats.Type.Physical;
                        xBodyAP.xStats.bKnockbackShieldRedistribution = false;
                        xBodyAP.xStats.bNonDamaging = xOwner.bNonDamaging;
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == (float)ExternalAnimationCallbacks.EyeBlinkTowardsCloseThenOpen)
                {
                    // Blink: the pupil is made visible and the body switches to Idle_Closed.
                    rcEye.fAlpha = 1f;
                xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationsKey.Idle_Closed);
                }
            }

            #region Jump Stuff
            /// <summary>
            /// Starts the intro jump: Spawn_Open animation and the Jumpin branch of OnUpdate, which
            /// lerps from the current position to v2Target once 20 updates have passed.
            /// </summary>
            public void JumpTo(Vector2 v2Target)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationsKey.Spawn_Open);
                enCurrentAction = Action.Jumpin;
                iCounter = 0;
                v2JumpOrigin = xOwner.xTransform.v2Pos;
                v2JumpTarget = v2Target;
            }

            /// <summary>
            /// Counts the mini eyes in the chain that are neither marked for destruction nor dying.
            /// Dead links are skipped but still followed, so a dead eye in the middle does not cut
            /// the count short; an empty chain gives 0.
            /// </summary>
            public int EyesInChain()
            {
                int iCount = 0;
                MiniBounceEyeV2AI xToCheck = xNextInJumpChain;
                while (xToCheck != null)
                {
                    if (!xToCheck.xOwner.bToBeDestroyed && !xToCheck.bGonnaDie)
                    {
                        iCount++;
                    }

                    xToCheck = xToCheck.xNextInJumpChain;
                }

                return iCount;
            }

            /// <summary>
            /// Starts a tail jump that will spawn iMiniEyesToSpawn eyes. Hopping turns on, the
            /// spawn origin is remembered, and the first 50 px target along v2Direction is added to
            /// lv2AllJumpTargets. The pupil is shown on the closed jump animation.
            /// </summary>
            public void GoIntoTailJumping(Vector2 v2Direction, int iMiniEyesToSpawn, bool bHitBlueEye = false)
            {
                this.bTailJumpingVariant_HitTheBlueEye = bHitBlueEye;

                enCurrentAction = Action.TailJumping;
                iNumberOfMiniEyesToSpawn = iMiniEyesToSpawn;

                bOutJumping = true;
                v2EyeSpawnOrigin = xOwner.xTransform.v2Pos;
                v2JumpDirection = v2Direction;
                v2JumpOrigin = xOwner.xTransform.v2Pos;
                v2JumpTarget = v2JumpOrigin + v2JumpDirection * 50f;
                lv2AllJumpTargets.Add(v2JumpTarget);
                iCounter = 0;

                rcEye.fAlpha = 1f;

                xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationsKey.Jump_Closed);
            }

            /// <summary>
            /// Enters the scanning phase before a dash. Hopping stops, the pupil follows a scan
            /// transform starting 100 px below the boss, the move direction and counter reset, and
            /// the charge sound plays. Non-clients pick the dash target, and the server sends
            /// instruction 7 with bounce count, shockwave flag and target.
            /// </summary>
            public void GoIntoWallBouncing(int iBounces, bool bWithShockwaves = false)
            {
                bOutJumping = false;
                enCurrentAction = Action.FlipperBouncing_Scanning;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    // Clients reset the shadow offset when entering this phase.
                    rcShadow.v2OffsetRenderPos = Vector2.Zero;
                }

                xWallBounceScanningTransform = new TransformComponent(xOwner.xTransform.v2Pos + new Vector2(0f, 100f));

                // The hop target is set straight below the boss at Y 178.
                v2JumpTarget = new Vector2(xOwner.xTransform.v2Pos.X, 178f);

                rcEye.xToFollow = xWallBounceScanningTransform;

                v2RandMoveDir = Vector2.Zero;
                iCounter = 0;

                Program.game.xSoundSystem.PlayCue("EvilEye_ChargeDash", xOwner.xTransform);

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    ChooseTargetForWallBounce();
                }
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    SendClientInstruction(7, iBounces, bWithShockwaves?1:0, v2TargetForWallBounceLook.X, v2TargetForWallBounceLook.Y);
                }

            }

            /// <summary>
            /// Hops out toward the bullet-hell state; the queued action takes over at the next
            /// landing, and the move direction is zeroed.
            /// </summary>
            public void GoIntoSpinBulletHell()
            {
                JumpOutIntoAction(Action.MidSpinBulletHell_Prepare);
                v2JumpTarget = new Vector2(xOwner.xTransform.v2Pos.X, 178f);

                v2RandMoveDir = Vector2.Zero;
            }

            /// <summary>
            /// Aims the pupil at a mini eye and starts LaserPuzzleAttack_Prepare, which fixes the
            /// beam angle 100 updates later.
            /// </summary>
            public void GoIntoLaserPuzzle(Enemy xEyeToLookAt)
            {
                rcEye.xToFollow = xEyeToLookAt.xTransform;

                xEyeToTargetForLaser = xEyeToLookAt;
                enCurrentAction = Action.LaserPuzzleAttack_Prepare;
                iCounter = 0;
            }

            /// <summary>
            /// Points the pupil at (302, 301), records the current position as hop origin and sends
            /// instruction 9, which makes clients run the same method.
            /// </summary>
            public void GoIntoLaserSpin()
            {
                rcEye.xToFollow = new TransformComponent(new Vector2(302f, 301f));
                v2JumpOrigin = xOwner.xTransform.v2Pos;

                SendClientInstruction(9);
            }




            /// <summary>
            /// Picks a random dash target inside the strip (128, 223, 343, 42), keeping out of 50
            /// px on either side of the boss. Up to two candidate rectangles form left and right of
            /// that gap, and one is chosen weighted by width. For boss X 300: left spans 128 to 250
            /// (width 122), right spans 350 to 471 (width 121), iMaxRandom is 243, and a draw below
            /// 122 picks the left one.
            /// </summary>
            public void ChooseTargetForWallBounce()
            {
                Rectangle recWall = new Rectangle(128, 223, 343, 42);
                
                List<Rectangle> lrecPossibleTargets = new List<Rectangle>();

                int iSafeArea = (int)(this.xOwner.xTransform.v2Pos.X - 50f);
                int iSafeAreaTwo = (int)(this.xOwner.xTransform.v2Pos.X + 50f);

                int iMaxRandom = 0;

                if (iSafeArea > recWall.Left + 50)
                {
                    Rectangle recTarget = new Rectangle(recWall.X, recWall.Top, iSafeArea - recWall.X, recWall.Height);
                    lrecPossibleTargets.Add(recTarget);
                    iMaxRandom += recTarget.Width;
                }
                if (iSafeAreaTwo < recWall.Right - 50)
                {
                    Rectangle recTarget = new Rectangle(iSafeAreaTwo, recWall.Top, recWall.Right - iSafeAreaTwo, recWall.Height);
                    lrecPossibleTargets.Add(recTarget);
                    iMaxRandom += recTarget.Width;
                }

                // A draw that misses the first rectangle sets iRandomPos to -1, which is below any
                // width, so the next rectangle is taken.
                int iRandomPos = CAS.RandomInLogic.Next(iMaxRandom-1);
                for (int i = 0; i < lrecPossibleTargets.Count; i++)
                {
                    if (iRandomPos < lrecPossibleTargets[i].Width)
                    {
                        this.v2TargetForWallBounceLook = Utility.RandomizePositionInsideRectangle(lrecPossibleTargets[i], CAS.RandomInLogic);

                        // Keeps the target at least 40 px away from the boss's Y by moving it to
                        // boss Y + 40.
                        if (Math.Abs(v2TargetForWallBounceLook.Y - xOwner.xTransform.v2Pos.Y) < 40f)
                        {
                            this.v2TargetForWallBounceLook.Y = xOwner.xTransform.v2Pos.Y + 40f;
                        }
                        break;
                    }
                    else
                    {
                        iRandomPos = -1;
                    }
                }
            }

            /// <summary>
            /// Leaves the current spot with a zero-eye tail jump 50 px straight down, and queues
            /// enActionToSwitchTo for the next landing, where non-clients apply it. For the bullet
            /// hell the pupil aims at (301, 285), and non-clients reserve 300 spell ids so the
            /// spinning bullets use a contiguous id range.
            /// </summary>
            public void JumpOutIntoAction(Action enActionToSwitchTo)
            {
                enSwitchToActionAfterNextJump = enActionToSwitchTo;
                
                bOutJumping = true;
                enCurrentAction = Action.TailJumping;
                iNumberOfMiniEyesToSpawn = 0;
                v2EyeSpawnOrigin = xOwner.xTransform.v2Pos;
                v2JumpDirection = new Vector2(0f, 1f);
                v2JumpOrigin = xOwner.xTransform.v2Pos;
                v2JumpTarget = v2JumpOrigin + v2JumpDirection * 50f;
                iCounter = 0;

                if (enActionToSwitchTo == Action.MidSpinBulletHell_Prepare)
                {
                    rcEye.xToFollow = new TransformComponent(new Vector2(301f, 285f));

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        iSpinningBulletID = ISpellInstance.iIDPool;
                        ISpellInstance.iIDPool += 300;
                    }
                }

                rcEye.fAlpha = 1f;

                xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationsKey.Jump_Closed);
            }

            /// <summary>
            /// Starts hopping with periodic lasers. An iModValue of -1 selects defaults by
            /// difficulty: 4 and 2 on difficulty 0, 3 and 1 above it, overwriting iChargeAt even if
            /// one was given. The raw arguments go to clients with instruction 8, so each peer
            /// resolves the defaults from its own difficulty setting.
            /// </summary>
            public void GoIntoChillLaserBounce(int iModValue=-1, int iChargeAt = -1)
            {
                this.bOutJumping = true;

                this.iChillLaserModValue = iModValue;
                this.iChillLaserChargeAt = iChargeAt;

                if (this.iChillLaserModValue == -1)
                {
                    this.iChillLaserModValue = 4 - (CAS.DifficultySetting > 0 ? 1 : 0);
                    this.iChillLaserChargeAt = 2 - (CAS.DifficultySetting > 0 ? 1 : 0);
                }

                this.enCurrentAction = Action.JumpJumpWithLaser;
                // Sets fAdjustDownWhenTargetClose to 10 for the pupil during these hops.
                this.rcEye.fAdjustDownWhenTargetClose = 10f;

                SendClientInstruction(8, iModValue, iChargeAt);
            }
            #endregion

            /// <summary>
            /// Traces the puzzle beam from the pupil in 10 px steps along fLaserPuzzleLookDir. At
            /// each step every laser-party eye has its tracking reset, and the first live one
            /// within 10 px of the point becomes the end point and is told it was hit. Otherwise
            /// the walk continues until the static collision check succeeds, but it always takes at
            /// least 8 steps first.
            /// </summary>
            public void RecalculateLaser()
            {
                List<Enemy> lxLaserEyes = Program.game.GetEnemiesOfBehaviorType<MiniBounceEyeLaserpartyAI>(true);

                float fLaserRange = 10;

                Vector2 v2Dir = Utility.RadiansToVector2(fLaserPuzzleLookDir);
                Vector2 v2Target = rcEye.v2LastRenderPosition + v2Dir * fLaserRange;

                int iExtraCheckCounters = 0;
                while (!Program.game._CollisionMaster_CheckVsStatic(v2Target, 1f, 1)  || iExtraCheckCounters < 8)
                {
                    iExtraCheckCounters++;
                    foreach (Enemy xEye in lxLaserEyes)
                    {
                        ((MiniBounceEyeLaserpartyAI)xEye.xBehaviour).ResetLaserTracking();

                        if (xEye.xBaseStats.iHP > 0 && Vector2.Distance(xEye.xTransform.v2Pos, v2Target) < fLaserRange)
                        {
                            ((MiniBounceEyeLaserpartyAI)xEye.xBehaviour).HitByLaserTarget();
                            v2LaserEndPoint = xEye.xTransform.v2Pos;
                            return;
                        }
                    }
                    v2Target += v2Dir*10f;
                } 
                
                v2LaserEndPoint = v2Target;
            }

            /// <summary>
            /// Server-side reaction to a mini eye dying, acting only during TailJumping. Live eyes
            /// are gathered from the chain. With exactly four left, each is sent three jumps to a
            /// random point in its own 161 by 56 rectangle. With more than four in the blue
            /// variant, one random live eye is made blue.
            /// </summary>
            public void MiniEyeReportedDeath()
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }
                int iEyesLeft = EyesInChain();
                if (enCurrentAction == Action.TailJumping)
                {
                    #region Rearrange those eyes A bit to prepare for wall of eyes
                    List<MiniBounceEyeV2AI> lxEyes = new List<MiniBounceEyeV2AI>();
                    MiniBounceEyeV2AI xEye = xNextInJumpChain;
                    while (xEye != null)
                    {
                        if (!xEye.xOwner.bToBeDestroyed && !xEye.bGonnaDie)
                        {
                            lxEyes.Add(xEye);
                        }

                        xEye = xEye.xNextInJumpChain;
                    }

                    if (iEyesLeft == 4)
                    {
                        List<Vector2> lv2PositionTargets = new List<Vector2>();
                        List<Rectangle> lrecPossLocKeys = new List<Rectangle>();

                        // Rectangle sizes are written as sums: 54 + 107 = 161 wide and 28 + 28 =
                        // 56 tall.
                        lrecPossLocKeys.Add(new Rectangle(123, 171, 54 + 107, 28 + 28));
                        lrecPossLocKeys.Add(new Rectangle(311, 171, 54 + 107, 28 + 28));
                        lrecPossLocKeys.Add(new Rectangle(311, 240, 54 + 107, 28 + 28));
                        lrecPossLocKeys.Add(new Rectangle(125, 241, 54 + 107, 28 + 28));

                        for (int i = 0; i < 4 && i < lxEyes.Count; i++)
                        {
                            Vector2 v2RandomPos = Utility.RandomizePositionInsideRectangle(lrecPossLocKeys[i], CAS.RandomInLogic);
                            lv2PositionTargets.Add(v2RandomPos);
                            lxEyes[i].PlotDeathCourse(v2RandomPos, iJumps: 3);
                        }
                    }
                    else if (iEyesLeft > 4)
                    {
                        if (bTailJumpingVariant_HitTheBlueEye)
                        {
                            int iBlueEyeSiteRandomizer = CAS.RandomInLogic.Next(lxEyes.Count);

                            lxEyes[iBlueEyeSiteRandomizer].MakeBlue();
                        }
                    }
                    #endregion
                }
            }

            public void SendOutMiniEyesForFinalExplosion()
            {

            }

            /// <summary>
            /// Fires one accelerating bullet from the pupil along its current look direction, using
            /// the next id from the reserved block. It collides on the boss's movement layers, hits
            /// Players and Neutrals for 40 physical damage, lives 600 updates and registers against
            /// static geometry at 200. It draws at virtual height 50, or 20 when the pupil was not
            /// rendered last frame.
            /// </summary>
            public void FireGenericBulletOutOfEye()
            {
                Vector2 v2Dir = rcEye.v2CurrentLookDir;
                float fVelocity = 1;
                float fAcceleration = 1f;

                Game1 game = Program.GetTheGame();
                _EnemySpells_GenericStraightBullet bullet = (_EnemySpells_GenericStraightBullet)game._EntityMaster_AddSpellInstance(iSpinningBulletID++,
                                                                                                                                  SpellCodex.SpellTypes._EnemySkill_PhasemanRedBullet,
                                                                                                                                  this.xOwner, this.rcEye.v2LastRenderPosition, false,
                                                                                                                                  new float[] { fVelocity, fAcceleration, v2Dir.X, v2Dir.Y });
                bullet.bSendNetworkUpdates = false;
                bullet.bHomeInOnReflect = true;


                bullet.bSendNetworkUpdates = false;
                bullet.xSpellOwner = xOwner;
                bullet.fVelocity = fVelocity;
                bullet.v2Direction = v2Dir;
                ((SphereCollider)bullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;

                bullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
                bullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                bullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);

                bullet.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                bullet.xAttackPhasePlayer.xStats.iBaseDamage = 40;
                bullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                bullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                bullet.iDestroyAt = 600;
                bullet.iRegisterAgainstStaticAt = 200;
                bullet.fAcceleration = fAcceleration;

                bullet.xRenderComponent.fVirtualHeight = 50f;
                if (!rcEye.bRenderedLastFrame)
                {
                    bullet.xRenderComponent.fVirtualHeight = 20f;
                }

                bullet.xRenderComponent.SwitchAnimation((ushort)GenericBullets.Normal, Animation.CancelOptions.IgnoreIfPlaying);
            }

            /// <summary>
            /// Clients run the same OnUpdate as the server; role checks inside it keep decisions
            /// such as targets, seeds and queued actions on non-clients.
            /// </summary>
            public override void OnClientUpdate()
            {
                OnUpdate();

                // Covers client lag by running OnUpdate a second time per frame while
                // iClientDelayToCover > 0, and updating the render component first so animations
                // advance in step. bInCatchUpUpdate guards against re-entry, because OnUpdate can reach code
                // that sets iClientDelayToCover again. Each doubled frame takes one frame off the
                // lag.
                if (this.iClientDelayToCover > 0 && !bInCatchUpUpdate)
                {
                    this.bInCatchUpUpdate = true;
                    this.xOwner.xRenderComponent.Update();
                    OnUpdate();
                    this.iClientDelayToCover--;
                    bInCatchUpUpdate = false;
                }
            }


            /// <summary>
            /// Fires a pupil laser toward xLaserShotTarget, cut off at the last free point within
            /// 400 px using a layer mask built from 15. Without a target, a transform at (0, 0) is
            /// created and used. Firing lasts iFiringTime updates with start and loop sounds, and
            /// this method sends no client instruction.
            /// </summary>
            public void EnterFireLabyrinthLaser(int iFiringTime)
            {
                xLaserShotWatcher = new ArbitraryLaser();
                xLaserShotWatcher.xOwner = xOwner;

                xLaserShotWatcher.v2Origin = rcEye.v2LastRenderPosition + new Vector2(0f, 3f);

                if (xLaserShotTarget == null)
                {
                    xLaserShotTarget = new TransformComponent(Vector2.Zero);
                }

                Vector2 v2Dir = Utility.Normalize(xLaserShotTarget.v2Pos - xLaserShotWatcher.v2Origin);
                xLaserShotWatcher.v2Target = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(xLaserShotWatcher.v2Origin, xLaserShotWatcher.v2Origin + v2Dir * 400f, 3f, 4, Utility.CreateIntMask(new int[1] { 15 }));
                xLaserShotWatcher.ibitColliderLayerForAttackPhase = 1;

                xLaserShotWatcher.enEffectAtLaserEnd = SortedAnimated.SortedAnimatedEffects.ExplosionGreen;
                xLaserShotWatcher.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart;
                xLaserShotWatcher.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(15, 13, Color.Yellow, Color.White);
                xLaserShotWatcher.iDisappearCompleteAt = 10;
                xLaserShotWatcher.iLaserFiringTime = iFiringTime;
                xLaserShotWatcher.sPlaySoundOnFire = "BossFlower_SolarBeamStart";
                xLaserShotWatcher.sPlayLoopSound = "BossFlower_SolarBeamLoop";
                xLaserShotWatcher.iCameraShake = 35;
                xLaserShotWatcher.fStartupEffects_MinDistance = 10f;
                xLaserShotWatcher.fStartupEffects_MaxDistance = 25f;
                xLaserShotWatcher.bAboveSorted = true;

                xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig);
                xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium);
                xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall);

                #region Attack Stats and effects
                xLaserShotWatcher.xAttackStats = new AttackStats();
                xLaserShotWatcher.xAttackStats.iBreakingPower = 9;
                xLaserShotWatcher.xAttackStats.fKnockBack = 35f;
                xLaserShotWatcher.xAttackStats.bForceShortStunTime = true;
                xLaserShotWatcher.xAttackStats.v2SideKnockbackOverride = v2Dir * 0.7f;
                xLaserShotWatcher.xAttackStats.iBaseDamage = 100 + xOwner.xBaseStats.iBaseATK;
                xLaserShotWatcher.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                xLaserShotWatcher.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                xLaserShotWatcher.xAttackStats.enAttackType = AttackStats.Type.Magical;
                xLaserShotWatcher.xAttackStats.bKnockbackShieldRedistribution = false;
                xLaserShotWatcher.xAttackStats.bNonDamaging = xOwner.bNonDamaging;
                #endregion

                Program.game._EntityMaster_AddWatcher(xLaserShotWatcher, true);
            }


            /// <summary>
            /// Locks onto a random player drawn with CAS.RandomInLogic, falling back to the local
            /// player, and sends instruction 1 with that player's number on the server.
            /// </summary>
            public void UpdateTarget()
            {
                PlayerView xTarget = Program.game._Players_GetRandomPlayer(false, CAS.RandomInLogic);
                if (xTarget == null)
                {
                    xTarget = CAS.LocalPlayer;
                }

                xPlayerLockedOnto = xTarget.xEntity;

                SendClientInstruction(1, xTarget.xEntity.byPlayerNumberOnServer);
            }

            #region Update
            /// <summary>
            /// Per-update driver. It always ticks the colour-laser dummy countdown. While active it
            /// increments iCounter and runs the DYING sequence, or, when alive: shadow frames,
            /// volley machine, colour laser, hopping, spin laser, scanning, laser puzzle, dash and
            /// intro jump blocks, in that order. Several blocks can run in one update, such as
            /// hopping beside the volley.
            /// </summary>
            public override void OnUpdate()
            {
                // The countdown runs even while the behaviour is inactive.
                if (iDestroyLaserDummyIn > 0)
                {
                    iDestroyLaserDummyIn--;
                    if (iDestroyLaserDummyIn == 0)
                    {
                        xDummyToDestroyAtColorLaserEnd.bToBeDestroyed = true;
                    }
                }
                // An inactive behaviour does nothing beyond the countdown, and iCounter does not
                // advance.
                if (!bActive)
                {
                }
                else
                {
                    #region Dying
                    iCounter++;
                    if (enCurrentAction == Action.DYING)
                    {
                        // Death lasts 300 updates. fPercentToZero reaches 1 at 60; the pupil spins
                        // by 0.3 rad per update plus 0.1 per 60 updates elapsed, and the body
                        // rises up to 10 px.
                        float fPercentToZero = iCounter / 60f;

                        rcEye.xToFollow = null;
                        rcEye.v2CurrentLookDir = Utility.RotateDirectionVector(rcEye.v2CurrentLookDir, (fPercentToZero * 0.1f) + 0.3f);

                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = -10f * Math.Min(1f, fPercentToZero);

                        // Explosions every 20 updates; a second series offset by 10 starts after
                        // 120 and a third every 10 after 240, while camera shake grows from 12 to
                        // 24.
                        if (iCounter % 20 == 0)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(Utility.RandomizePositionInsideRectangle(xOwner.Bounds, CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_DeathExplosion_RandomizeColor, RenderMaster.SubRenderLayer.AboveSorted));
                        }
                        if (iCounter > 120)
                        {
                            if (iCounter % 20 == 10)
                            {
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(Utility.RandomizePositionInsideRectangle(xOwner.Bounds, CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_DeathExplosion_RandomizeColor, RenderMaster.SubRenderLayer.AboveSorted));
                            }

                            CAS.Camera.SetShake(12);
                        }
                        if (iCounter > 240)
                        {

                            if (iCounter % 10 == 5)
                            {
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(Utility.RandomizePositionInsideRectangle(xOwner.Bounds, CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_DeathExplosion_RandomizeColor, RenderMaster.SubRenderLayer.AboveSorted));
                            }
                            CAS.Camera.SetShake(24);
                        }

                        // A final burst of 30 explosions. The enemy is destroyed, its collider and
                        // shadow are removed and the area music is queued again with a strong
                        // shake.
                        if (iCounter == 300)
                        {
                            for (int i = 0; i < 30; i++)
                            {
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(Utility.RandomizePositionInsideRectangle(xOwner.Bounds, CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_DeathExplosion_RandomizeColor, RenderMaster.SubRenderLayer.AboveSorted));
                            }
                            xOwner.bToBeDestroyed = true;
                            colIndependentBodyCollider.bIsActive = false;
                            rcShadow.Unregister();

                            Program.game.xSoundSystem.QueueSong("GhostShip");

                            CAS.Camera.SetShake(40);
                        }
                    }
                    else
                    {
                        if (bGonnaDie)
                        {
                        }
                        else
                        {
                            // Falls back to the local player when no target is locked, so later
                            // code can read xPlayerLockedOnto without a null check.
                            if (xPlayerLockedOnto == null)
                            {
                                xPlayerLockedOnto = CAS.LocalPlayer.xEntity;
                            }
                            // "Wait" stalls the rest of the update while iCounter is negative.
                            // Because the counter is incremented first, a value of -30 returns on
                            // the next 29 updates and the 30th proceeds.
                            if (sSubAction == "Wait")
                            {
                                if (iCounter < 0)
                                {
                                    return;
                                }
                                else
                                {
                                    sSubAction = "";
                                }
                            }

                            #region Shadow stuff

                            // During JumpingOut_End the shadow follows the rendered frame of the
                            // jump-out animation: it shrinks from 0.4 to 0.3 and grows back to
                            // 0.8. The body sinks 0.5 or 0.25 px per update on frames 1 to 9, so
                            // the total drop depends on how many updates each frame lasts.
                            if (enCurrentAction == Action.JumpingOut_End)
                            {
                                int iRenderedFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                                if (iRenderedFrame == 0)
                                {
                                    rcShadow.fScale = 0.4f;
                                    rcShadow.fAlpha = 0.5f;

                                    rcShadow.v2OffsetRenderPos = new Vector2(1f, 15f);
                                }
                                else if (iRenderedFrame == 1)
                                {
                                    rcShadow.fScale = 0.35f;
                                    rcShadow.fAlpha = 0.5f;

                                    rcShadow.v2OffsetRenderPos = new Vector2(1f, 15f);
                                    xOwner.xTransform.v2Pos.Y += 0.5f;
                                }
                                else if (iRenderedFrame >= 2 && iRenderedFrame <= 5)
                                {
                                    rcShadow.fScale = 0.3f;

                                    rcShadow.v2OffsetRenderPos = new Vector2(1f, 15f);
                                    xOwner.xTransform.v2Pos.Y += 0.5f;
                                }
                                else if (iRenderedFrame == 6)
                                {
                                    rcShadow.fScale = 0.35f;

                                    rcShadow.v2OffsetRenderPos = new Vector2(1f, 15f);
                                    xOwner.xTransform.v2Pos.Y += 0.5f;
                                }
                                else if (iRenderedFrame == 7)
                                {
                                    rcShadow.fScale = 0.4f;
                                    rcShadow.fAlpha = 0.6f;

                                    rcShadow.v2OffsetRenderPos = new Vector2(1f, 15f);
                                    xOwner.xTransform.v2Pos.Y += 0.5f;
                                }
                                else if (iRenderedFrame == 8)
                                {
                                    rcShadow.fScale = 0.5f;

                                    rcShadow.v2OffsetRenderPos = new Vector2(1f, 15f);
                                    xOwner.xTransform.v2Pos.Y += 0.25f;
                                }
                                else if (iRenderedFrame == 9)
                                {
                                    rcShadow.fScale = 0.7f;
                                    rcShadow.fAlpha = 0.7f;

                                    rcShadow.v2OffsetRenderPos = new Vector2(1f, 15f);
                                    xOwner.xTransform.v2Pos.Y += 0.25f;
                                }
                                else if (iRenderedFrame == 10)
                                {
                                    rcShadow.fScale = 0.8f;
                                    rcShadow.fAlpha = 0.7f;

                                    rcShadow.v2OffsetRenderPos = new Vector2(1f, 15f);
                                }
                            }

                            #endregion

                            #region Laser Attack Stuff
                            // Volley machine. It runs beside whatever action is current, as long
                            // as iLaserShotState is positive.
                            if (iLaserShotState > 0)
                            {
                                iLaserShotLoop++;
                                if (iLaserShotState == 1)
                                {
                                    #region State 1
                                    // State 1: the pupil tracks the target. Non-clients fire after
                                    // 5 updates on difficulty 0, or at once above it or when
                                    // iLaserShotDifficulty is positive. The pupil then freezes on
                                    // a snapshot of the target position.
                                    rcEye.xToFollow = xLaserShotTarget;

                                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                    {
                                        if (iLaserShotLoop >= (CAS.DifficultySetting == 0 ? 5 : 0) || iLaserShotDifficulty > 0)
                                        {
                                            iLaserShotState = 2;
                                            iLaserShotLoop = 0;
                                            rcEye.xToFollow = new TransformComponent(xLaserShotTarget.v2Pos);

                                            #region Shoot mah laserzzz (big)
                                            // The main shot starts 3 px below the pupil and is cut
                                            // at the last free point within 400 px.
                                            Vector2 v2Origin = this.rcEye.v2LastRenderPosition + new Vector2(0f, 3f);
                                            Vector2 v2Dir = Utility.Normalize(xLaserShotTarget.v2Pos - v2Origin);
                                            Vector2 v2Target = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2Origin, v2Origin + (v2Dir * 400f), 3f, 4, Utility.CreateIntMask(new int[1] { 15 }));
                                            CreateMainEyeSmallLaserShot(v2Target, v2Dir);


                                            CAS.SoundSystem.PlayInterfaceCue("EvilEye_LaserCharge");
                                            #endregion

                                            #region Create the 4 mini-eye lasers (if necessairy)
                                            // Four candidate wall-to-wall lines for big lasers.
                                            // Two are vertical, at random X in 121 to 250 and 342
                                            // to 471, spanning Y 150 to 308. One runs right to
                                            // left at random Y in 174 to 229, and one left to
                                            // right at random Y in 230 to 305.
                                            List<KeyValuePair<Vector2, Vector2>> lrecMiniEyeTopBottoms = new List<KeyValuePair<Vector2, Vector2>>();

                                            int iXLeft = 121 + CAS.RandomInLogic.Next(130);
                                            lrecMiniEyeTopBottoms.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(iXLeft, 150f), new Vector2(iXLeft, 308f)));
                                            iXLeft = 342 + CAS.RandomInLogic.Next(130);
                                            lrecMiniEyeTopBottoms.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(iXLeft, 150f), new Vector2(iXLeft, 308f)));

                                            int iYLeft = 174 + CAS.RandomInLogic.Next(56);
                                            lrecMiniEyeTopBottoms.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(469f, iYLeft), new Vector2(117f, iYLeft)));
                                            iYLeft = 230 + CAS.RandomInLogic.Next(76);
                                            lrecMiniEyeTopBottoms.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(129f, iYLeft), new Vector2(481f, iYLeft)));

                                            List<Vector2> lv2AlreadyCreated = new List<Vector2>();

                                            // Big laser count: on difficulty 0 it equals the shots
                                            // already fired, capped at 4 (0 on the first shot, 1
                                            // on the second); above difficulty 0 it is 4. Each
                                            // laser picks and removes a random line, so no line
                                            // repeats.
                                            int iLaserCount = Math.Min(CAS.DifficultySetting == 0 ? iLaserShotsFired : 4, 4);
                                            int iMiniSphereMaxRadius = 13;

                                            for (int i = 0; i < iLaserCount && lrecMiniEyeTopBottoms.Count > 0; i++)
                                            {
                                                int iPick = CAS.RandomInLogic.Next(lrecMiniEyeTopBottoms.Count);
                                                KeyValuePair<Vector2, Vector2> kvpPicked = lrecMiniEyeTopBottoms[iPick];
                                                lrecMiniEyeTopBottoms.RemoveAt(iPick);

                                                Vector2 v2Edge = kvpPicked.Key;
                                                Vector2 v2Other = kvpPicked.Value;
                                                lv2AlreadyCreated.Add(v2Edge);
                                                lv2AlreadyCreated.Add(v2Other);
                                                CreateExtraLaserShot_Big(v2Edge, v2Other);
                                            }

                                            // Small bit lasers start at the third shot on
                                            // difficulty 0 and at the first above it. The count is
                                            // 2 plus the shots since then, capped at 4; for
                                            // example difficulty 0 with 3 shots fired gives min(4,
                                            // 2 + 1) = 3 lasers on 3 distinct sites.
                                            int iBitLaserStart = CAS.DifficultySetting == 0 ? 2 : 0;
                                            if (iLaserShotsFired >= iBitLaserStart)
                                            {
                                                int iBitLaserCount = Math.Min(4, 2 + (iLaserShotsFired - iBitLaserStart));

                                                List<int> liBitLaserSites = new List<int>();
                                                for (int i = 0; i < iBitLaserCount; i++)
                                                {
                                                    // Site 0 lies along Y 150 from X 124 to 224, site 1
                                                    // along Y 150 from 357 to 470, site 2 along X 117
                                                    // and site 3 along X 481.
                                                    int iBitLaserSite = CAS.RandomInLogic.Next(4);
                                                    while (liBitLaserSites.Contains(iBitLaserSite))
                                                    {
                                                        iBitLaserSite = CAS.RandomInLogic.Next(4);
                                                    }
                                                    liBitLaserSites.Add(iBitLaserSite);

                                                    Vector2 v2MinOpening;
                                                    Vector2 v2MaxOpening;
                                                    if (iBitLaserSite == 0)
                                                    {
                                                        v2MinOpening = new Vector2(124f, 150f);
                                                        v2MaxOpening = new Vector2(224f, 150f);
                                                    }
                                                    else if (iBitLaserSite == 1)
                                                    {
                                                        v2MinOpening = new Vector2(357f, 150f);
                                                        v2MaxOpening = new Vector2(470f, 150f);
                                                    }
                                                    else if (iBitLaserSite == 2)
                                                    {
                                                        v2MinOpening = new Vector2(117f, 236f);
                                                        v2MaxOpening = new Vector2(117f, 305f);
                                                    }
                                                    else
                                                    {
                                                        v2MinOpening = new Vector2(481f, 169f);
                                                        v2MaxOpening = new Vector2(481f, 235f);
                                                    }

                                                    bool bCollision = false;
                                                    Vector2 v2PosOfCollider = Vector2.Zero;
                                                    // Rerolls the spot until it is at least 14 px
                                                    // (radius 13 + 1) from every endpoint placed so far
                                                    // this shot, big lasers included.
                                                    do
                                                    {
                                                        bCollision = false;
                                                        v2PosOfCollider = Vector2.Lerp(v2MinOpening, v2MaxOpening, (float)CAS.RandomInLogic.NextDouble());
                                                        foreach (Vector2 v2Check in lv2AlreadyCreated)
                                                        {
                                                            if(Vector2.Distance(v2Check, v2PosOfCollider) < (iMiniSphereMaxRadius+1))
                                                            {
                                                                bCollision = true;
                                                            }
                                                        }
                                                    } while (bCollision);

                                                    //Adjust them
                                                    v2Origin = v2PosOfCollider;
                                                    lv2AlreadyCreated.Add(v2Origin);

                                                    // Sites 0 and 1 fire down to Y 308. Site 2 fires
                                                    // right to X 481 with its origin moved 13 px right;
                                                    // site 3 fires left to X 117 with its origin moved
                                                    // 12 px left.
                                                    if (iBitLaserSite == 0 || iBitLaserSite == 1)
                                                    {
                                                        v2Target = new Vector2(v2Origin.X, 308f);
                                                    }
                                                    else if (iBitLaserSite == 2)
                                                    {
                                                        v2Target = new Vector2(481f, v2Origin.Y);
                                                        v2Origin.X += iMiniSphereMaxRadius;
                                                    }
                                                    else
                                                    {
                                                        v2Target = new Vector2(117f, v2Origin.Y);
                                                        v2Origin.X -= iMiniSphereMaxRadius - 1;
                                                    }
                                                    lv2AlreadyCreated.Add(v2Target);

                                                    
                                                    CreateExtraLaserShot_Small(v2Origin, v2Target, iBitLaserSite);
                                                }
                                            }
                                            #endregion
                                        }
                                    }

                                    #endregion
                                }
                                else if (iLaserShotState == 2)
                                {
                                    // State 2: the main laser's origin follows the pupil. When the
                                    // watcher is destroyed, the shot counts as fired.
                                    xLaserShotWatcher.v2Origin = rcEye.v2LastRenderPosition + new Vector2(0f, 2f);

                                    if (xLaserShotWatcher.bToBeDestroyed)
                                    {
                                        iLaserShotsFired++;
                                        iLaserShotState = 3;
                                        iLaserShotLoop = 0;
                                    }
                                }
                                else if (iLaserShotState == 3)
                                {
                                    // State 3: a 4-update pause, then the sound flags are reset.
                                    // Another shot follows until 7 have fired, after which the
                                    // finale in state 4 begins.
                                    if (iLaserShotLoop >= 4)
                                    {
                                        bSmallLaserWatcherSoundSet = false;
                                        bBigLaserWatcherSoundSet = false;
                                        if (iLaserShotsFired < 7)
                                        {
                                            iLaserShotLoop = 0;
                                            iLaserShotState = 1;
                                        }
                                        else
                                        {
                                            iLaserShotLoop = 0;
                                            iLaserShotState = 4;
                                        }
                                    }
                                }
                                else if (iLaserShotState == 4)
                                {
                                    #region Battle End Fiesta
                                    // State 4, the finale: the pupil looks at (297, 296). Between
                                    // loops 20 and 89, every third update one particle converges
                                    // on the pupil with scale (loop - 20) / 40 capped at 1 (loop
                                    // 42 gives 0.55). Nine hearts also drift down inside (256,
                                    // 139, 86, 168).
                                    rcEye.xToFollow = new TransformComponent(new Vector2(297f, 296f));

                                    if (iLaserShotLoop >= 20 && iLaserShotLoop < (20 + 70) && (iLaserShotLoop % 3) == 0)
                                    {
                                        Vector2 v2RandomVariant = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                                        _Effect_MovingAnimated eff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(rcEye.v2LastRenderPosition + v2RandomVariant * 30f, SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig, -v2RandomVariant * 2f, 16, 3, 0.98f, RenderMaster.SubRenderLayer.AboveSorted));
                                        eff.xRenderComponent.fScale = Math.Min(1f, (iLaserShotLoop - 20) / 40f);

                                        Rectangle recBlast = new Rectangle(256, 139, 86, 168);
                                        for (int i = 0; i < 9; i++)
                                        {
                                            Vector2 v2RPiB = Utility.RandomizePositionInsideRectangle(recBlast, CAS.RandomInVisual);
                                            eff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2RPiB, SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart, new Vector2(0f, 1f) * 0.5f, 20, 6, 0.98f));
                    
                                            eff.xRenderComponent.fScale = 1f;
                                        }
                                    }

                                    // Loop 30: a vertical build-up laser of style width 82 from
                                    // (298, 135) straight down, with 80 updates of build-up and
                                    // 120 of firing. Non-clients then draw a seed and send it in
                                    // instruction 6 so the grid at loop 110 is identical
                                    // everywhere.
                                    if (iLaserShotLoop == 30)
                                    {
                                        #region Shoat
                                        
                                        xLaserShotWatcher = new ArbitraryLaser();
                                        xLaserShotWatcher.xOwner = xOwner;

                                        xLaserShotWatcher.v2Origin = new Vector2(298f, 135f);

                                        Vector2 v2Dir = new Vector2(0f, 1f);
                                        xLaserShotWatcher.v2Target = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(xLaserShotWatcher.v2Origin, xLaserShotWatcher.v2Origin + v2Dir * 400f, 3f, 4, Utility.CreateIntMask(new int[1] { 15 }));
                                        xLaserShotWatcher.ibitColliderLayerForAttackPhase = 1;

                                        xLaserShotWatcher.enEffectAtLaserEnd = SortedAnimated.SortedAnimatedEffects.None;
                                        xLaserShotWatcher.enSpreadEffectBeforeLaserFire =SortedAnimated.SortedAnimatedEffects.None;
                                        xLaserShotWatcher.xBuildUpLaserStyle = new ArbitraryLaser.LaserStyle(82, 80, Color.Red * 0.05f, Color.White * 0.15f);
                                        xLaserShotWatcher.iDisappearCompleteAt = 10;
                                        xLaserShotWatcher.iBuildupEndAt = 80;
                                        xLaserShotWatcher.iLaserFiringTime = 120;
                                        xLaserShotWatcher.iCameraShake = 35;
                                        xLaserShotWatcher.fStartupEffects_MinDistance = 10f;
                                        xLaserShotWatcher.fStartupEffects_MaxDistance = 25f;
                                        xLaserShotWatcher.bAboveSorted = false;

                                        xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig);
                                        xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium);
                                        xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall);

                                        Program.game._EntityMaster_AddWatcher(xLaserShotWatcher, true);

                                        #region Sound
                                        CAS.SoundSystem.PlayInterfaceCue("EvilEye_BigLaserCharge");
                                        #endregion
                                        
                                        #region Send battle end laser end event
                                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                        {
                                            int iSeed = CAS.RandomInLogic.Next(10000);
                                            randLaserShotEndFiesta = new Random(iSeed);

                                            iExtraDelayForLaserShotEndFiesta = CAS.FrameDelayOfWorstClient;
                                            SendClientInstruction(6, iSeed, iExtraDelayForLaserShotEndFiesta);
                                        }
                                        
                                        #endregion
                                        #endregion
                                    }
                                    else if (iLaserShotLoop == 110)
                                    {
                                        #region Create Color Laser
                                        // Loop 110: the big red colour laser fires, the grid below
                                        // is built, and the state moves to 5.
                                        lxColorLaserWatchers.Add((Watchers.EyeFightColorLaserWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.EyeFightColorLaserWatcher(new Vector2(296f, 136f), "Red", 1.8f, "RedBig", 2), true));
                                        CAS.SoundSystem.PlayInterfaceCue("EvilEye_BigLaserFire");
                                        #endregion
                                        
                                        iLaserShotState = 5;
                                        iLaserShotLoop = 0;

                                        #region Remember where they are and create lasers
                                        lrecSafeSpots.Clear();

                                        // Two 39 by 39 safe spots: the first at a random place
                                        // inside (127, 171, 120, 131), the second inside (352,
                                        // 171, 130, 131) on the same Y. Both use
                                        // randLaserShotEndFiesta, so peers holding the same seed
                                        // get the same spots.
                                        Rectangle recSpot1 = Rectangle.Empty;
                                        for (int iSpot = 0; iSpot < 2; iSpot++)
                                        {
                                            #region Actually just randomize one first, then we create lasers on X-steps through the whole wall.
                                            Rectangle recMainMain = new Rectangle(127, 171, 120, 131);
                                            if (iSpot == 1)
                                            {
                                                recMainMain = new Rectangle(352, 171, 130, 131);
                                            }

                                            int iLaserWidth = 39;
                                            int iLaserHeight = 39;
                                            if (iSpot == 0)
                                            {
                                                recSpot1 = new Rectangle(recMainMain.Left + randLaserShotEndFiesta.Next(recMainMain.Width - iLaserWidth), recMainMain.Top + randLaserShotEndFiesta.Next(recMainMain.Height - iLaserHeight), iLaserWidth, iLaserHeight);
                                            }
                                            else
                                            {
                                                recSpot1 = new Rectangle(recMainMain.Left + randLaserShotEndFiesta.Next(recMainMain.Width - iLaserWidth), recSpot1.Y, iLaserWidth, iLaserHeight);
                                            }
                                            lrecSafeSpots.Add(recSpot1);
                                            #endregion

                                            // Vertical lasers every 20 px across the area, from Y
                                            // 150 to 308, skipping columns inside the safe spot's
                                            // X range. Each one blocks wall eyes in a 9 px sphere
                                            // for 120 updates.
                                            for (int i = recMainMain.Left; i < recMainMain.Right; i += 20)
                                            {
                                                if (Utility.IsWithinRange(i, recSpot1.Left, recSpot1.Right))
                                                {
                                                    continue;
                                                }

                                                Vector2 v2Origin = new Vector2(i, 150f);
                                                Vector2 v2Target = new Vector2(i, 308f);

                                                ArbitraryLaser xLaserWatcher1 = new ArbitraryLaser();
                                                xLaserWatcher1.xOwner = base.xOwner;

                                                xLaserWatcher1.v2Origin = v2Origin;
                                                xLaserWatcher1.v2Target = v2Target;


                                                Vector2 v2Dir = Utility.Normalize(v2Target - v2Origin);

                                                xLaserWatcher1.ibitColliderLayerForAttackPhase = 1;

                                                xLaserWatcher1.enEffectAtLaserEnd = SortedAnimated.SortedAnimatedEffects.LaserEnd_SmallGreen;
                                                xLaserWatcher1.bEndEffectIsOneShot = false;
                                                xLaserWatcher1.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.None;
                                                xLaserWatcher1.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(18, 16, GreenLaserColor, Color.White);
                                                xLaserWatcher1.xBuildUpLaserStyle = new ArbitraryLaser.LaserStyle(17, 15, Color.Red * 0.05f, Color.White * 0.15f);
                                                // Build-up takes 60 updates on difficulty 0 and 50
                                                // above it.
                                                xLaserWatcher1.iBuildupEndAt = 60 - (CAS.DifficultySetting > 0 ? 10 : 0);
                                                xLaserWatcher1.iDisappearCompleteAt = 10;
                                                xLaserWatcher1.iLaserFiringTime = 60;
                                                xLaserWatcher1.bAboveSorted = (xLaserWatcher1.v2Origin.Y < 164f);
                                                xLaserWatcher1.fStartupEffects_MinDistance = 10f;
                                                xLaserWatcher1.fStartupEffects_MaxDistance = 25f;

                                                xLaserWatcher1.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig);
                                                xLaserWatcher1.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium);
                                                xLaserWatcher1.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall);

                                                #region Attack Stats and effects
                                                xLaserWatcher1.xAttackStats = new AttackStats();
                                                xLaserWatcher1.xAttackStats.iBreakingPower = 9;
                                                xLaserWatcher1.xAttackStats.fKnockBack = 35f;
                                                xLaserWatcher1.xAttackStats.v2SideKnockbackOverride = v2Dir * 0.7f;
                                                xLaserWatcher1.xAttackStats.iBaseDamage = 100 + xOwner.xBaseStats.iBaseATK;
                                                xLaserWatcher1.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                                                xLaserWatcher1.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                                                xLaserWatcher1.xAttackStats.enAttackType = AttackStats.Type.Magical;
                                                xLaserWatcher1.xAttackStats.bKnockbackShieldRedistribution = false;
                                                xLaserWatcher1.xAttackStats.bNonDamaging = xOwner.bNonDamaging;
                                                #endregion

                                                SortedAnimated effBallStart = null;
                                                if (xLaserWatcher1.v2Origin.Y > 164f)
                                                {
                                                    if (xLaserWatcher1.v2Origin.X > 320f)
                                                    {
                                                        effBallStart = Program.game._EffectMaster_AddEffect(new SortedAnimated(xLaserWatcher1.v2Origin + new Vector2(12f, 0f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_SideLaserEye_RightSide));
                                                    }
                                                    else
                                                    {
                                                        effBallStart = Program.game._EffectMaster_AddEffect(new SortedAnimated(xLaserWatcher1.v2Origin - new Vector2(14f, 0f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_SideLaserEye_LeftSide));
                                                    }
                                                }
                                                else
                                                {
                                                    effBallStart = Program.game._EffectMaster_AddEffect(new SortedAnimated(xLaserWatcher1.v2Origin + new Vector2(0f, 0f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_TopLaserEye));
                                                }
                                                xLaserWatcher1.xThingThatIsFiring = effBallStart;
                                                xLaserWatcher1.iAnimationForPrepareFire = 1;
                                                xLaserWatcher1.iAnimationForFiring = 3;
                                                xLaserWatcher1.iAnimationForEnd = 5;
                                                xLaserWatcher1.iStartPrepareFireAnimationXFramesBeforeFire = 28;

                                                xBagman.xWallOfEyes.BlockEyes(120,null, new SphereCollider(9f, xLaserWatcher1.v2Origin, 0f));
                                                Program.game._EntityMaster_AddWatcher(xLaserWatcher1, true);
                                            }
                                        }

                                        // Horizontal lasers on rows 171, 191 and so on up to 291,
                                        // skipping rows within the safe spots' Y range. recSpot1
                                        // now holds the second spot, whose Y matches the first.
                                        // Direction alternates per laser placed: even counts run
                                        // from X 481 to 117, odd counts from 117 to 481.
                                        int iPosition = 0;
                                        for (int i = 171; i < 304; i += 20)
                                        {
                                            if (Utility.IsWithinRange(i, recSpot1.Top, recSpot1.Bottom))
                                            {
                                                continue;
                                            }

                                            Vector2 v2Origin = new Vector2((iPosition % 2 == 0) ? 481 : 117, i);
                                            Vector2 v2Target = new Vector2((iPosition % 2 == 1) ? 481 : 117, i);

                                            ArbitraryLaser xLaserWatcher1 = new ArbitraryLaser();
                                            xLaserWatcher1.xOwner = base.xOwner;

                                            xLaserWatcher1.v2Origin = v2Origin;
                                            xLaserWatcher1.v2Target = v2Target;


                                            Vector2 v2Dir = Utility.Normalize(v2Target - v2Origin);

                                            xLaserWatcher1.ibitColliderLayerForAttackPhase = 1;

                                            xLaserWatcher1.enEffectAtLaserEnd = SortedAnimated.SortedAnimatedEffects.LaserEnd_SmallGreen;
                                            xLaserWatcher1.bEndEffectIsOneShot = false;
                                            xLaserWatcher1.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.None;
                                            xLaserWatcher1.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(18, 16, GreenLaserColor, Color.White);
                                            xLaserWatcher1.xBuildUpLaserStyle = new ArbitraryLaser.LaserStyle(17, 15, Color.Red * 0.05f, Color.White * 0.15f);
                                            xLaserWatcher1.iBuildupEndAt = 60 - (CAS.DifficultySetting > 0 ? 10 : 0);
                                            xLaserWatcher1.iDisappearCompleteAt = 10;
                                            xLaserWatcher1.iLaserFiringTime = 60;
                                            xLaserWatcher1.bAboveSorted = (xLaserWatcher1.v2Origin.Y < 164f);
                                            xLaserWatcher1.fStartupEffects_MinDistance = 10f;
                                            xLaserWatcher1.fStartupEffects_MaxDistance = 25f;

                                            xLaserWatcher1.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig);
                                            xLaserWatcher1.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium);
                                            xLaserWatcher1.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall);

                                            #region Attack Stats and effects
                                            xLaserWatcher1.xAttackStats = new AttackStats();
                                            xLaserWatcher1.xAttackStats.iBreakingPower = 9;
                                            xLaserWatcher1.xAttackStats.fKnockBack = 35f;
                                            xLaserWatcher1.xAttackStats.v2SideKnockbackOverride = v2Dir * 0.7f;
                                            xLaserWatcher1.xAttackStats.iBaseDamage = 100 + xOwner.xBaseStats.iBaseATK;
                                            xLaserWatcher1.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                                            xLaserWatcher1.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                                            xLaserWatcher1.xAttackStats.enAttackType = AttackStats.Type.Magical;
                                            xLaserWatcher1.xAttackStats.bKnockbackShieldRedistribution = false;
                                            xLaserWatcher1.xAttackStats.bNonDamaging = xOwner.bNonDamaging;
                                            #endregion

                                            SortedAnimated effBallStart = null;
                                            if (xLaserWatcher1.v2Origin.Y > 164f)
                                            {
                                                if (xLaserWatcher1.v2Origin.X > 320f)
                                                {
                                                    effBallStart = Program.game._EffectMaster_AddEffect(new SortedAnimated(xLaserWatcher1.v2Origin + new Vector2(12f, 0f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_SideLaserEye_RightSide));
                                                }
                                                else
                                                {
                                                    effBallStart = Program.game._EffectMaster_AddEffect(new SortedAnimated(xLaserWatcher1.v2Origin - new Vector2(14f, 0f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_SideLaserEye_LeftSide));
                                                }
                                            }
                                            else
                                            {
                                                effBallStart = Program.game._EffectMaster_AddEffect(new SortedAnimated(xLaserWatcher1.v2Origin + new Vector2(0f, 0f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_TopLaserEye));
                                            }
                                            xLaserWatcher1.xThingThatIsFiring = effBallStart;
                                            xLaserWatcher1.iAnimationForPrepareFire = 1;
                                            xLaserWatcher1.iAnimationForFiring = 3;
                                            xLaserWatcher1.iAnimationForEnd = 5;
                                            xLaserWatcher1.iStartPrepareFireAnimationXFramesBeforeFire = 28;

                                            xBagman.xWallOfEyes.BlockEyes(120, null, new SphereCollider(7f, xLaserWatcher1.v2Origin, 0f));
                                            Program.game._EntityMaster_AddWatcher(xLaserWatcher1, true);

                                            iPosition++;
                                        }
                                        #endregion
                                    }
                                    #endregion
                                }
                                else if (iLaserShotState == 5)
                                {
                                    // State 5: at loop 120 the first colour laser watcher is
                                    // turned off and the list is cleared; at 140 the state becomes
                                    // 100, which no branch handles, so the volley goes idle while
                                    // its loop counter keeps rising.
                                    if (iLaserShotLoop == 120)
                                    {
                                        if (lxColorLaserWatchers.Count > 0)
                                        {
                                            lxColorLaserWatchers[0].TurnOff();
                                        }
                                        lxColorLaserWatchers.Clear();
                                    }
                                    if (iLaserShotLoop == 140)
                                    {
                                        iLaserShotLoop = 0;
                                        iLaserShotState = 100;
                                    }
                                }
                            }
                            #endregion

                            #region Color Laser (Quadruple Orb Split)

                            // Colour laser timeline, counted from the split callback; blast and
                            // end come earlier with each laser already fired. With
                            // iColorLasersFired 1: start 30, blast 105, eyes close at 170 - 24 =
                            // 146, end 170, coloured lasers 174, blink 204, lasers off 234, pulse
                            // and hand-off 246. The else-if chain runs at most one step per
                            // update.
                            if (enCurrentAction == Action.ColorLaser_ChargeAndFire)
                            {
                                int iStartAtCounter = 30;
                                int iBlastAtCounter = 120 - this.xBagman.iColorLasersFired * 15;
                                int iEndAtCounter = 200 - this.xBagman.iColorLasersFired * 30;
                                int iAfterSwitchFramesToFullyFormed = 60;
                                int iLaserOriginStartLeftRightFrameSwitch = 4;

                                if (iCounter == iStartAtCounter)
                                {
                                    cueColorLaserChargeup = CAS.SoundSystem.PlayCue("BossFlower_ChargingSolarbeam", this.xOwner.xTransform);

                                    #region Open the dang eyez
                                    // Start: all front and side eyes enter Preparing, and the body
                                    // starts the split animation.
                                    for (int i = 0; i < this.xBagman.lxLaserEyes.Count; i++)
                                    {
                                        this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Preparing);
                                    }
                                    for (int i = 0; i < this.xBagman.lxLaserEyesSide.Count; i++)
                                    {
                                        this.xBagman.lxLaserEyesSide[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Preparing);
                                    }

                                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationsKey.Eye_Split_Quadruple_Start);
                                    #endregion
                                }
                                else if (iCounter == iBlastAtCounter)
                                {
                                    #region Look at eyez
                                    // Blast: front eyes look confused (side eyes only with the
                                    // flag), and the pupils switch to their looping open
                                    // animation.
                                    for (int i = 0; i < this.xBagman.lxLaserEyes.Count; i++)
                                    {
                                        this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Confused);
                                    }

                                    if (this.bUseSideEyesForColorLaser)
                                    {
                                        for (int i = 0; i < this.xBagman.lxLaserEyesSide.Count; i++)
                                        {
                                            this.xBagman.lxLaserEyesSide[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Confused);
                                        }
                                    }

                                    for (int i = 0; i < this.lxSplitPupils.Count; i++)
                                    {
                                        this.lxSplitPupils[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)AnimationsKey.Idle_Open);
                                    }
                                    #endregion
                                }
                                else if (iCounter == (iEndAtCounter - iLaserOriginStartLeftRightFrameSwitch * 6))
                                {
                                    #region Execute close animation
                                    // Eyes close. Index 0 to 3 stand for Red, Yellow, Blue and
                                    // Green, and eyes whose colour was not chosen go to Cleanup,
                                    // which later steps test for.
                                    for (int i = 0; i < this.xBagman.lxLaserEyes.Count; i++)
                                    {
                                        this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Closed);
                                        this.xBagman.lxLaserEyesSide[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Closed);

                                        if ((i == 0 && !this.xBagman.lcolListOfChosenColors.Contains(Color.Red)) ||
                                            (i == 1 && !this.xBagman.lcolListOfChosenColors.Contains(Color.Yellow)) ||
                                            (i == 2 && !this.xBagman.lcolListOfChosenColors.Contains(Color.Blue)) ||
                                            (i == 3 && !this.xBagman.lcolListOfChosenColors.Contains(Color.Green)))
                                        {
                                            this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Cleanup);
                                            this.xBagman.lxLaserEyesSide[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Cleanup);
                                        }
                                    }
                                    #endregion
                                }
                                else if (iCounter == (iEndAtCounter))
                                {
                                    if (this.cueColorLaserChargeup != null)
                                    {
                                        this.cueColorLaserChargeup.Stop();
                                    }

                                    CAS.SoundSystem.PlayInterfaceCue("SolGemShockwaveBlast");
                                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationsKey.Eye_Split_Quadruple_LastMoment);
                                }
                                else if (iCounter == (iEndAtCounter + iLaserOriginStartLeftRightFrameSwitch))
                                {
                                    #region Color the eyez
                                    // Eyes still below Cleanup in animation order are the chosen
                                    // ones. Each fires a coloured laser from its position plus
                                    // (33, 23), and with the flag its side eye fires too, using
                                    // direction value 3 right of X 320 and 1 otherwise. The big
                                    // red laser at (296, 136) is added as well.
                                    for (int i = 0; i < this.xBagman.lxLaserEyes.Count; i++)
                                    {
                                        if (this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().iActiveAnimation < (ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Cleanup)
                                        {
                                            string colorname = "Red";
                                            
                                            if (i == 1)
                                                colorname = "Yellow";
                                            else if (i == 2)
                                                colorname = "Blue";
                                            else if (i == 3)
                                                colorname = "Green";

                                            this.lxColorLaserWatchers.Add((Watchers.EyeFightColorLaserWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.EyeFightColorLaserWatcher(
                                                this.xBagman.lxLaserEyes[i].xTransform.v2Pos + new Vector2(33f, 23f), colorname, 1f, "", 2), true));

                                            if (this.bUseSideEyesForColorLaser)
                                            {
                                                this.lxColorLaserWatchers.Add((Watchers.EyeFightColorLaserWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.EyeFightColorLaserWatcher(
                                                    this.xBagman.lxLaserEyesSide[i].xTransform.v2Pos, colorname, 1f, "",
                                                    this.xBagman.lxLaserEyesSide[i].xTransform.v2Pos.X > 320f ? 3 : 1)
                                                    , true));
                                            }
                                        }
                                    }

                                    this.lxColorLaserWatchers.Add((Watchers.EyeFightColorLaserWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.EyeFightColorLaserWatcher(
                                                    new Vector2(296f, 136f), "Red", 1.8f,"RedBig",2), true));
                                    #endregion
                                }
                                else if (iCounter == (iEndAtCounter + iLaserOriginStartLeftRightFrameSwitch + (iAfterSwitchFramesToFullyFormed / 2)))
                                {
                                    #region Do a blink, if it's not been beamed
                                    // Halfway through the 60-update forming time, the chosen eyes
                                    // blink.
                                    for (int i = 0; i < this.xBagman.lxLaserEyes.Count; i++)
                                    {
                                        if (this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().iActiveAnimation < (ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Cleanup)
                                        {
                                            this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Blink);
                                        }

                                        if (this.xBagman.lxLaserEyesSide[i].xRenderComponent.AsAnimated().iActiveAnimation < (ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Cleanup)
                                        {
                                            this.xBagman.lxLaserEyesSide[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Blink);
                                        }
                                    }
                                    #endregion
                                }
                                else if (iCounter == (iEndAtCounter + iLaserOriginStartLeftRightFrameSwitch + iAfterSwitchFramesToFullyFormed))
                                {
                                    // All colour lasers turn off, and the chosen eyes play the
                                    // lightning strike.
                                    foreach (Watchers.EyeFightColorLaserWatcher xLaser in this.lxColorLaserWatchers)
                                    {
                                        xLaser.TurnOff();
                                    }

                                    #region Initiate lightning strike animation, if it's not been beamed
                                    for (int i = 0; i < this.xBagman.lxLaserEyes.Count; i++)
                                    {
                                        if (this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().iActiveAnimation < (ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Cleanup)
                                        {
                                            this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.LightningStrike);
                                        }

                                        if (this.xBagman.lxLaserEyesSide[i].xRenderComponent.AsAnimated().iActiveAnimation < (ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Cleanup)
                                        {
                                            this.xBagman.lxLaserEyesSide[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.LightningStrike);
                                        }
                                    }

                                    this.lxColorLaserWatchers.Clear();
                                    #endregion
                                }
                                else if (iCounter == (iEndAtCounter + iLaserOriginStartLeftRightFrameSwitch + iAfterSwitchFramesToFullyFormed + 12))
                                {
                                    // Pulse: on difficulty 0, or once two lasers have fired,
                                    // chosen eyes reset, and while fewer than two have fired the
                                    // others return to Normal. Otherwise the chosen eyes go
                                    // straight to ShockStrike. ColorLaser_AfterBlast then starts
                                    // from counter 0.
                                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationsKey.Eye_Split_QuadrupleLight_Pulse);

                                    if (CAS.DifficultySetting == 0 || this.xBagman.iColorLasersFired >= 2)
                                    {
                                        #region From Idle again, the fuck is this.
                                        for (int i = 0; i < this.xBagman.lxLaserEyes.Count; i++)
                                        {
                                            if (this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().iActiveAnimation < (ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Cleanup)
                                            {
                                                this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Reset);

                                                this.xBagman.lxLaserEyesSide[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Reset);
                                            }
                                            else if (this.xBagman.iColorLasersFired < 2)
                                            {
                                                this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Normal);

                                                this.xBagman.lxLaserEyesSide[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Normal);
                                            }
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        #region From Cleanup directly to Shock Strike.. FUCK THIS
                                        for (int i = 0; i < this.xBagman.lxLaserEyes.Count; i++)
                                        {
                                            if (this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().iActiveAnimation < (ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.Cleanup)
                                            {
                                                this.xBagman.lxLaserEyes[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.ShockStrike);

                                                this.xBagman.lxLaserEyesSide[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)Bagmen.Ghostship_F3_EyeBossBagman.AnimationKeys.ShockStrike);
                                            }
                                        }
                                        #endregion
                                    }

                                    this.enCurrentAction = Action.ColorLaser_AfterBlast;
                                    iCounter = 0;
                                }

                                
                            }
                            #endregion

                            #region Jumpin'
                            // Hopping: each hop lasts 32 updates. Position lerps linearly while
                            // the eased value fAdjust lifts the sprite and shrinks and fades the
                            // shadow; with fAdjust 1 the offset is -15, shadow alpha 0.6 and scale
                            // 0.6.
                            if (bOutJumping)
                            {
                                float fJumpDuration = 32;

                                float fSlideValue = iCounter / fJumpDuration;
                                if (fSlideValue > 1f)
                                {
                                    fSlideValue = 1f;
                                }

                                float fAdjust = Utility.Percent_RealAndragrad(fSlideValue);

                                this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = -(fAdjust) * 15f;
                                this.rcShadow.fAlpha = 0.7f - (0.1f * fAdjust);
                                this.rcShadow.fScale = 0.8f - (0.2f * fAdjust);
                                this.xOwner.xTransform.v2Pos = Vector2.Lerp(this.v2JumpOrigin, this.v2JumpTarget, fSlideValue);

                                // A laser fired from the pupil during a hop keeps its origin 2 px
                                // below the pupil while the boss moves.
                                if (enCurrentAction == Action.JumpJumpWithLaser && xLaserShotWatcher != null && bChillLaserFiredFromEye)
                                {
                                    xLaserShotWatcher.v2Origin = rcEye.v2LastRenderPosition + new Vector2(0f, 2f);
                                }

                                // Landing; this runs once, when the counter reaches 32.
                                if (iCounter == fJumpDuration)
                                {
                                    #region Switch to next step

                                    Program.game.xSoundSystem.PlayCue("Pumpkin_Jump", this.xOwner.xTransform);
                                    
                                    // A queued action takes over first on non-clients. The
                                    // movement collider turns back on, the entry method runs for
                                    // bouncing, chill laser or spin, and the rest of the landing
                                    // logic is skipped for this update.
                                    if (enSwitchToActionAfterNextJump != Action.Null && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                    {
                                        xOwner.xCollisionComponent.xMovementCollider.bIsActive = true;
                                        
                                        enCurrentAction = enSwitchToActionAfterNextJump;
                                        enSwitchToActionAfterNextJump = Action.Null;
                                        if (enCurrentAction == Action.FlipperBouncing_Scanning)
                                        {
                                            GoIntoWallBouncing(3);
                                        }
                                        else if (enCurrentAction == Action.JumpJumpWithLaser)
                                        {
                                            GoIntoChillLaserBounce();
                                        }
                                        else if (enCurrentAction == Action.MidSpinLaserHell_Prepare)
                                        {
                                            GoIntoLaserSpin();
                                        }

                                        iCounter = 0;
                                        return;
                                    }

                                    // Arrival in the socket ends hopping. The boss closes its eye,
                                    // xBagman gets instruction 10, jump targets are forgotten, and
                                    // the body attack is dropped so DisableGhostiness builds a new
                                    // one next time.
                                    if (enCurrentAction == Action.TailJumpingIntoSocket)
                                    {
                                        this.enCurrentAction = Action.Chillin;
                                        this.rcShadow.fAlpha = 0f;
                                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationsKey.Idle_Closed);
                                        this.bOutJumping = false;
                                        Program.game.xEntityMaster.dbyxBagmen[0].OnInstruction(10, new float[0]);

                                        lv2AllJumpTargets.Clear();
                                        if (xBodyAP != null)
                                        {
                                            xBodyAP.UnregisterCurrent();
                                            xBodyAP = null;
                                        }
                                        return;
                                    }
                                    // Tail jumping with nothing left to spawn and no live mini
                                    // eyes switches to the return trip.
                                    if (enCurrentAction == Action.TailJumping && iNumberOfMiniEyesToSpawn == 0 && EyesInChain() == 0)
                                    {
                                        enCurrentAction = Action.TailJumpingReturning;
                                    }

                                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                    {
                                        // Chill laser landings follow the counting rule described
                                        // at iChillLaserJumpCount.
                                        if (enCurrentAction == Action.JumpJumpWithLaser && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                        {
                                            iChillLaserJumpCount++;
                                            if ((iChillLaserJumpCount % iChillLaserModValue) == iChillLaserChargeAt)
                                            {
                                                this.xLaserShotTarget = xPlayerLockedOnto.xTransform;


                                                Vector2 v2Origin;

                                                // The target counts as up high when the unit vector
                                                // from boss to the pupil's target has Y below -0.2.
                                                // Then the origin sits 40% of the way from body to
                                                // pupil and 15 px higher. If that origin is above a
                                                // target within 40 px horizontally, it moves 80%
                                                // toward the target's X and to 1 px below it.
                                                bool bTargetIsUpHigh = Utility.Normalize((this.rcEye.xToFollow.v2Pos - this.xOwner.xTransform.v2Pos)).Y < -0.2f;

                                                if (!bTargetIsUpHigh)
                                                {

                                                    v2Origin = this.rcEye.v2LastRenderPosition + new Vector2(0f, 2f);
                                                }
                                                else
                                                {
                                                    v2Origin = Vector2.Lerp(this.xOwner.xTransform.v2Pos, this.rcEye.v2LastRenderPosition, 0.4f);
                                                    v2Origin.Y -= 15f;

                                                    if (v2Origin.Y < this.xLaserShotTarget.v2Pos.Y && Utility.IsWithinRange(this.xLaserShotTarget.v2Pos.X, this.xOwner.xTransform.v2Pos.X - 40f, this.xOwner.xTransform.v2Pos.X + 40f))
                                                    {
                                                        v2Origin.X = MathHelper.Lerp(v2Origin.X, this.xLaserShotTarget.v2Pos.X, 0.8f);
                                                        v2Origin.Y = this.xLaserShotTarget.v2Pos.Y + 1f;
                                                    }
                                                }
                                                Vector2 v2Dir = Utility.Normalize(this.xLaserShotTarget.v2Pos - v2Origin);
                                                Vector2 v2Target = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2Origin, v2Origin + (v2Dir * 400f), 3f, 4, Utility.CreateIntMask(new int[1] { 15 }));

                                                BouncingLaserShot(bTargetIsUpHigh, this.xLaserShotTarget.v2Pos, v2Origin, v2Target, v2Dir);
                                            }
                                            else if ((iChillLaserJumpCount % iChillLaserModValue) == 0)
                                            {
                                                UpdateTarget();
                                                
                                                this.rcEye.xToFollow = this.xLaserShotTarget;
                                                this.rcEye.fMaxRotationSpeed = 0.15f;
                                                SendClientInstruction(12);
                                            }
                                        }
                                        // Bullet-hell approach: hops of at most 20 px toward (298,
                                        // 233); once within 1 px, hopping stops and shooting
                                        // starts. For example, from 50 px away the boss makes two
                                        // capped 20 px hops, then a final 10 px hop.
                                        if (enCurrentAction == Action.MidSpinBulletHell_Prepare)
                                        {
                                            float fMaxJumpDistance = 20f;
                                            Vector2 v2SpinPoint = new Vector2(298f, 233f);
                                            float fDistanceFromSpin = Vector2.Distance(xOwner.xTransform.v2Pos, v2SpinPoint);

                                            if (fDistanceFromSpin < 1f)
                                            {
                                                enCurrentAction = Action.MidSpinBulletHell_Shooting;
                                                
                                                bOutJumping = false;
                                                iCounter = 0;
                                            }
                                            else if (fDistanceFromSpin > fMaxJumpDistance)
                                            {
                                                v2JumpTarget = xOwner.xTransform.v2Pos + Utility.Normalize(v2SpinPoint - xOwner.xTransform.v2Pos) * fMaxJumpDistance;
                                            }
                                            else
                                            {
                                                v2JumpTarget = v2SpinPoint; 
                                            }

                                            v2JumpOrigin = xOwner.xTransform.v2Pos;
                                        }
                                        else if (enCurrentAction == Action.MidSpinLaserHell_Prepare && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                        {
                                            // Laser-hell approach: hops capped at 40 px toward
                                            // (298, 238). On arrival the spin starts with a fresh
                                            // seed, which instruction 13 sends so clients rotate
                                            // their lasers the same way.
                                            float fMaxJumpDistance = 40f;
                                            Vector2 v2SpinPoint = new Vector2(298f, 238f);
                                            float fDistanceFromSpin = Vector2.Distance(xOwner.xTransform.v2Pos, v2SpinPoint);

                                            if (fDistanceFromSpin < 1f)
                                            {
                                                enCurrentAction = Action.MidSpinLaserHell_Shooting;
                                                
                                                bOutJumping = false;
                                                iCounter = 0;
                                                
                                                SoundSystem.CueWrapper spinLoopStart = Program.game.xSoundSystem.PlayCue("EvilEye_SpinningLaserStartup",this.xOwner,false,false);
                                                Program.game.xSoundSystem.RegisterAsPausable(spinLoopStart);


                                                int iSeed = CAS.RandomInLogic.Next(10000);
                                                randLaserHell = new Random(iSeed);

                                                SendClientInstruction(13, iSeed);
                                            }
                                            else if (fDistanceFromSpin > fMaxJumpDistance)
                                            {
                                                v2JumpTarget = xOwner.xTransform.v2Pos + Utility.Normalize(v2SpinPoint - xOwner.xTransform.v2Pos) * fMaxJumpDistance;
                                            }
                                            else
                                            {
                                                v2JumpTarget = v2SpinPoint;
                                            }

                                            v2JumpOrigin = xOwner.xTransform.v2Pos;
                                        }
                                        else if (enCurrentAction == Action.TailJumpingReturning)
                                        {
                                            // Return trip: the movement collider turns off and
                                            // hops of at most 30 px head for (295, 185). Within 2
                                            // px, the final hop targets the socket at (295, 155),
                                            // the state becomes TailJumpingIntoSocket and xBagman
                                            // gets instruction 0.
                                            xOwner.xCollisionComponent.xMovementCollider.bIsActive = false;
                                            v2JumpTarget = new Vector2(295f, 155f) + new Vector2(0f, 30f);

                                            float fLeapLimit = 30f;
                                            if (Vector2.Distance(v2JumpTarget, xOwner.xTransform.v2Pos) > fLeapLimit)
                                            {
                                                v2JumpTarget = xOwner.xTransform.v2Pos + Utility.Normalize(v2JumpTarget - xOwner.xTransform.v2Pos) * fLeapLimit;
                                            }

                                            if (Vector2.Distance(xOwner.xTransform.v2Pos, v2JumpTarget) < 2f)
                                            {
                                                v2JumpTarget = new Vector2(295f, 155f);
                                                enCurrentAction = Action.TailJumpingIntoSocket;
                                                Program.game.xEntityMaster.dbyxBagmen[0].OnInstruction(0, new float[0]);
                                            }

                                            v2JumpOrigin = xOwner.xTransform.v2Pos;
                                        }
                                        else
                                        {
                                            // Random hop walk; while mini eyes are pending, the
                                            // owner is queued for Recall.
                                            if (iNumberOfMiniEyesToSpawn > 0)
                                            {
                                                Program.game.xEntityMaster.lxToRecall.Add(xOwner);
                                            }

                                            float fJumpLength = 40f;
                                            // Chill laser hops are 20 px (30 above difficulty 0),
                                            // and 0 when the landing remainder lies within range
                                            // of iChillLaserChargeAt to iChillLaserChargeAt + 1,
                                            // so the boss stays put around the shot.
                                            if (enCurrentAction == Action.JumpJumpWithLaser)
                                            {
                                                fJumpLength = 20 + (CAS.DifficultySetting > 0 ? 10 : 0);
                                                if (Utility.IsWithinRange((iChillLaserJumpCount % iChillLaserModValue), iChillLaserChargeAt, iChillLaserChargeAt+1))
                                                {
                                                    fJumpLength = 0f;
                                                }
                                            }
                                            
                                            // The heading wanders by a random angle between -0.5
                                            // and 0.5 rad, and the new hop starts from the
                                            // previous target.
                                            v2JumpDirection = Utility.RotateDirectionVector(v2JumpDirection, -(0.5f) + (1f * (float)CAS.RandomInLogic.NextDouble()));

                                            v2JumpOrigin = v2JumpTarget;
                                            v2JumpTarget = v2JumpOrigin + v2JumpDirection * fJumpLength;

                                            if (Program.game._CollisionMaster_CheckVsStatic(v2JumpTarget, 10f, 1))  //If there's a collision at this site.
                                            {
                                                // Within 50 px of an edge of recHomeRectangle, the
                                                // heading is pulled halfway toward the inward axis.
                                                // It is then renormalised and jittered by up to pi/4
                                                // either way before the target is recomputed.
                                                if (xOwner.xTransform.v2Pos.X < recHomeRectangle.Left + 50)
                                                {
                                                    v2JumpDirection = Vector2.Lerp(v2JumpDirection, new Vector2(1f, 0f), 0.5f);
                                                }
                                                else if (xOwner.xTransform.v2Pos.X > recHomeRectangle.Right - 50)
                                                {
                                                    v2JumpDirection = Vector2.Lerp(v2JumpDirection, new Vector2(-1f, 0f), 0.5f);
                                                }
                                                if (xOwner.xTransform.v2Pos.Y < recHomeRectangle.Top + 50)
                                                {
                                                    v2JumpDirection = Vector2.Lerp(v2JumpDirection, new Vector2(0f, 1f), 0.5f);
                                                }
                                                else if (xOwner.xTransform.v2Pos.Y > recHomeRectangle.Bottom - 50)
                                                {
                                                    v2JumpDirection = Vector2.Lerp(v2JumpDirection, new Vector2(0f, -1f), 0.5f);
                                                }


                                                v2JumpDirection = Utility.Normalize(v2JumpDirection);

                                                v2JumpDirection = Utility.RotateDirectionVector(v2JumpDirection, -(MathHelper.PiOver4) + (MathHelper.PiOver2 * (float)CAS.RandomInLogic.NextDouble()));
                                            }
                                            v2JumpTarget = v2JumpOrigin + v2JumpDirection * fJumpLength;

                                            // Every landing point joins the shared target list
                                            // that the mini eyes also read.
                                            lv2AllJumpTargets.Add(v2JumpTarget);
                                        }

                                        // Body knockback is pointed along the new hop, and the hit
                                        // list clears so each hop can hit again.
                                        if (xBodyAP != null)
                                        {
                                            xBodyAP.xStats.v2SideKnockbackOverride = Utility.Normalize((v2JumpTarget - v2JumpOrigin)) * 0.7f;
                                            xBodyAP.lxHitEntities.Clear();              //Only once per bounce, please.
                                        }

                                        iCounter = 0;

                                        // Only hops still under way are broadcast with instruction
                                        // 10; arriving at a spin point clears bOutJumping first.
                                        if (bOutJumping)
                                        {
                                            SendClientInstruction(10, v2JumpOrigin.X, v2JumpOrigin.Y, v2JumpTarget.X, v2JumpTarget.Y);
                                        }
                                    }
                                    #endregion
                                }
                            }
                            #endregion

                            #region Spinning Bullet Hell
                            // Spin laser timeline over 800 updates. Spin speed min(1, iCounter /
                            // 200) rad per update reaches 1 at 200. From 700 it falls linearly to
                            // 0 at 800 while the body sinks back from -10 to 0 px.
                            if (enCurrentAction == Action.MidSpinLaserHell_Shooting)
                            {
                                int iTotalCounter = 800;
                                int iBlastCounter = 700;

                                if (iCounter < iBlastCounter)
                                {
                                    float fSpinAmount = Math.Min(1f, 0.5f * ((float)iCounter / 100));
                                    this.rcEye.xToFollow = null;
                                    this.rcEye.v2CurrentLookDir = Utility.RotateDirectionVector(rcEye.v2CurrentLookDir, fSpinAmount);
                                }
                                else
                                {
                                    float fSpinAmount = (1f - (iCounter - iBlastCounter) / (float)(iTotalCounter - iBlastCounter)) * 1f;
                                    this.rcEye.xToFollow = null;
                                    this.rcEye.v2CurrentLookDir = Utility.RotateDirectionVector(rcEye.v2CurrentLookDir, fSpinAmount);
                                    this.xOwner.xRenderComponent.v2OffsetRenderPos.Y =-10f+ (10f * Math.Min(1f, ((iCounter - iBlastCounter) / (float)(iTotalCounter - iBlastCounter))));
                                }

                                // From counter 100 the body rises to -10 px over 60 updates.
                                int iJumpOutLookAtCounter = 100;
                                int iJumpOutLookAtCounterValue = 60;
                                if (iCounter >= iJumpOutLookAtCounter && iCounter < iBlastCounter)
                                {
                                    if (iCounter > 80)
                                    {
                                        this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = -10f * Math.Min(1f, ((iCounter - iJumpOutLookAtCounter) / (float)iJumpOutLookAtCounterValue));
                                    }
                                }

                                if (iCounter == 120)
                                {
                                    if (cueLaserSpinLoop != null)
                                    {
                                        cueLaserSpinLoop.Stop();
                                        cueLaserSpinLoop = null;
                                    }
                                    cueLaserSpinLoop = Program.game.xSoundSystem.PlayCue("EvilEye_SpinningLaserLoop", this.xOwner, false, false);
                                    Program.game.xSoundSystem.RegisterAsPausable(cueLaserSpinLoop);
                                }

                                // At 100 bUltimateGuard is set and lasers begin. The gap between
                                // lasers shrinks by one update per 20 elapsed, from 30 down to 10;
                                // for example at counter 300 the next gap is 30 - 200 / 20 = 20.
                                if (iCounter == 100)
                                {
                                    iLaserSpinCounter = 30;
                                    xOwner.xBaseStats.bUltimateGuard = true;
                                }
                                if (iCounter > 100 && iCounter < iBlastCounter)
                                {
                                    iLaserSpinCounter--;
                                    if (iLaserSpinCounter <= 0)
                                    {
                                        iLaserSpinCounter = 30 - ((iCounter - 100) / 20);
                                        if (iLaserSpinCounter < 10)
                                        {
                                            iLaserSpinCounter = 10;
                                        }


                                        fLastLaserSpinRadian += ((float)this.randLaserHell.NextDouble() * (MathHelper.PiOver4) + MathHelper.PiOver4);
                                        Vector2 v2SpinDir = Utility.RadiansToVector2(fLastLaserSpinRadian);
                                        xLaserShotWatcher = new ArbitraryLaser();
                                        xLaserShotWatcher.xOwner = xOwner;

                                        // The laser origin lies on an ellipse with radius 20 px
                                        // horizontally and 12 px vertically around a point 30 px
                                        // above the boss. Lasers heading down (Y >= 0) draw above
                                        // sorted sprites.
                                        xLaserShotWatcher.v2Origin = this.xOwner.xTransform.v2Pos + new Vector2(0f, -30f) + v2SpinDir * new Vector2(1f, 0.6f) * 20f;
                                        xLaserShotWatcher.v2Target = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(xLaserShotWatcher.v2Origin, xLaserShotWatcher.v2Origin + v2SpinDir * 400f, 3f, 4, Utility.CreateIntMask(new int[1] { 15 }));
                                        xLaserShotWatcher.ibitColliderLayerForAttackPhase = 1;

                                        xLaserShotWatcher.enEffectAtLaserEnd = SortedAnimated.SortedAnimatedEffects.LaserEnd_BigRed;
                                        xLaserShotWatcher.bEndEffectIsOneShot = false;
                                        xLaserShotWatcher.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.None;
                                        xLaserShotWatcher.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(15, 13, Color.Yellow, Color.White);
                                        xLaserShotWatcher.xBuildUpLaserStyle = new ArbitraryLaser.LaserStyle(14, 12, Color.Red * 0.05f, Color.White * 0.15f);
                                        xLaserShotWatcher.iDisappearCompleteAt = 10;
                                        xLaserShotWatcher.iLaserFiringTime = 10;
                                        xLaserShotWatcher.bAboveSorted = v2SpinDir.Y >= 0;
                                        xLaserShotWatcher.iCameraShake = 35;
                                        xLaserShotWatcher.iBuildupEndAt = 40;
                                        xLaserShotWatcher.fStartupEffects_MinDistance = 10f;
                                        xLaserShotWatcher.fStartupEffects_MaxDistance = 25f;

                                        xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig);
                                        xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium);
                                        xLaserShotWatcher.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall);

                                        #region Attack Stats and effects
                                        xLaserShotWatcher.xAttackStats = new AttackStats();
                                        xLaserShotWatcher.xAttackStats.iBreakingPower = 9;
                                        xLaserShotWatcher.xAttackStats.fKnockBack = 35f;
                                        xLaserShotWatcher.xAttackStats.bForceShortStunTime = true;
                                        xLaserShotWatcher.xAttackStats.v2SideKnockbackOverride = v2SpinDir * 0.7f;
                                        xLaserShotWatcher.xAttackStats.iBaseDamage = 100 + xOwner.xBaseStats.iBaseATK;
                                        xLaserShotWatcher.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                                        xLaserShotWatcher.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                                        xLaserShotWatcher.xAttackStats.enAttackType = AttackStats.Type.Magical;
                                        xLaserShotWatcher.xAttackStats.bKnockbackShieldRedistribution = false;
                                        xLaserShotWatcher.xAttackStats.bNonDamaging = xOwner.bNonDamaging;
                                        #endregion

                                        Program.game._EntityMaster_AddWatcher(xLaserShotWatcher, true);
                                    }
                                }
                                if (iCounter == iBlastCounter)
                                {
                                    xOwner.xBaseStats.bUltimateGuard = false;

                                    if (cueLaserSpinLoop != null)
                                    {
                                        cueLaserSpinLoop.Stop();
                                        cueLaserSpinLoop = null;
                                    }
                                }
                                // End: recovery starts, the pupil's angle is synced from its look
                                // vector and it follows a point at (299, 301).
                                if (iCounter == iTotalCounter)
                                {
                                    enCurrentAction = Action.MidSpinLaserHell_Recover;
                                    iCounter = 0;

                                    rcEye.xToFollow = new TransformComponent(new Vector2(299f, 301f));
                                    rcEye.fCurrentLookDir = Utility.Vector2ToRadiansReverse(rcEye.v2CurrentLookDir);
                                    this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0f;
                                }
                            }
                            else if (enCurrentAction == Action.MidSpinLaserHell_Recover)
                            {
                                // Recovery lasts 300 updates. Until 260 the pupil sweeps X 299 +/-
                                // 40 on a 120-update sine and bobs +/- 10 on an 80-update cosine;
                                // after that it sweeps quickly on a 20-update sine. At 300 it
                                // centres and hopping resumes from Chillin.
                                int iMaxCounter = 300;
                                int iLookDownCounter = 260;
                                if (iCounter < iLookDownCounter)
                                {
                                    float fSpinAmount = ((float)this.iCounter % 120) / 120;
                                    fSpinAmount *= MathHelper.TwoPi;
                                    fSpinAmount = (float)Math.Sin(fSpinAmount);

                                    rcEye.xToFollow.v2Pos.X = 299f + (fSpinAmount * 40f);//modify look ONLY left or right

                                    float fSpinAmountTwo = ((float)this.iCounter % 80) / 80;
                                    fSpinAmountTwo *= MathHelper.TwoPi;
                                    fSpinAmountTwo = (float)Math.Cos(fSpinAmountTwo);

                                    rcEye.fCurrentYMod = (fSpinAmountTwo * 10f);

                                    rcEye.fMaxRotationSpeed = 0.06f;
                                }
                                else
                                {
                                    float fSpinAmount = ((float)this.iCounter % 20) / 20;
                                    fSpinAmount *= MathHelper.TwoPi;
                                    fSpinAmount = (float)Math.Sin(fSpinAmount);

                                    rcEye.xToFollow.v2Pos.X = 299f + (fSpinAmount * 40f);//modify look ONLY left or right
                                    rcEye.fCurrentYMod = 0f;
                                    rcEye.fMaxRotationSpeed = 0.4f;
                                }

                                
                                
                                if (iCounter == iMaxCounter)
                                {
                                    rcEye.xToFollow.v2Pos.X = 299f;
                                    rcEye.fMaxRotationSpeed = 0.05f;
                                    enCurrentAction = Action.Chillin;
                                    iCounter = 0;
                                    bOutJumping = true;
                                }
                            }
                            #endregion
                            #region Wall Jump Count Down
                            else if (enCurrentAction == Action.FlipperBouncing_Scanning)
                            {
                                // Scanning: the look point closes 2% of the remaining distance per
                                // update, and the boss shakes by 0.5 px after 40 updates and 1 px
                                // after 65.
                                xWallBounceScanningTransform.v2Pos = Vector2.Lerp(xWallBounceScanningTransform.v2Pos, v2TargetForWallBounceLook, 0.02f);
                                if (iCounter > 65)
                                {
                                    xOwner.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                                    
                                }
                                else if (iCounter > 40)
                                {
                                    xOwner.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 0.5f;
                                }
                                // Dash start at 90: the heading locks toward the target, the body
                                // attack created in DisableGhostiness is registered, the
                                // independent collider turns off and ten smoke puffs shoot along
                                // the dash.
                                if (iCounter == 90)
                                {
                                    CAS.Camera.SetShake(20);
                                    xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                                    Program.game.xSoundSystem.PlayCue("EvilEye_DashStart", xOwner.xTransform.v2Pos);
                                    if (this.cueDashLoop != null)
                                    {
                                        this.cueDashLoop.Stop();
                                    }
                                    this.cueDashLoop = Program.game.xSoundSystem.PlayCue("EvilEye_DashLoop", xOwner.xTransform.v2Pos);
                                    bHasHitFirstWallInBounce = false;
                                    enCurrentAction = Action.FlipperBouncing;
                                    v2RandMoveDir = Utility.Normalize(v2TargetForWallBounceLook - xOwner.xTransform.v2Pos);
                                    iCounter = 0;
                                    xBodyAP.RegisterCurrent();
                                    colIndependentBodyCollider.bIsActive = false;

                                    for (int i = 0; i < 10; i++)
                                    {
                                        SortedAnimated.SortedAnimatedEffects enSmoke = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_Slide_SmokeBig;
                                        if (CAS.RandomInVisual.Next(2) == 0)
                                        {
                                            enSmoke = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_Slide_SmokeSmall;
                                        }
                                        _Effect_MovingAnimated eff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, enSmoke, v2RandMoveDir * 2f, 1000, 0, 0.97f));
                                        eff.xRenderComponent.fVirtualHeight = -1f;
                                        eff.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 30f * new Vector2(1f, 0.6f) + new Vector2(0f, 3f);
                                    }
                                }
                            }
                            else if (enCurrentAction == Action.LaserPuzzleAttack_Prepare)
                            {
                                // After 100 updates the beam angle is fixed toward the target eye,
                                // the pupil stops following, and RecalculateLaser traces the beam
                                // once.
                                if (iCounter == 100)
                                {
                                    fLaserPuzzleLookDir = Utility.Vector2ToRadiansReverse(Utility.Normalize(xEyeToTargetForLaser.xTransform.v2Pos - rcEye.v2LastRenderPosition));
                                    rcEye.xToFollow = null;
                                    enCurrentAction = Action.LaserPuzzleAttack;

                                    RecalculateLaser();

                                    iCounter = 0;
                                }
                            }
                            else if (enCurrentAction == Action.LaserPuzzleAttack)
                            {
                                // Puzzle timeline: close at 450, stage 1 at 510, stage 2 at 620,
                                // lasers fade at 720 and finish at 732. Each milestone is copied
                                // to every laser-party mini eye.
                                int iCounterMaxToClose = 450;
                                int iCounterMaxToStage1 = iCounterMaxToClose + 60;
                                int iCounterMaxToStage2 = 110 + iCounterMaxToStage1;
                                int iCounterMaxToCloseLasers = 100 + iCounterMaxToStage2;
                                int iCounterMaxToLockEye = 12 + iCounterMaxToCloseLasers;


                                // If the target eye is gone before stage 1, the timeline jumps to
                                // 510 and stage 1.
                                if (xEyeToTargetForLaser == null || xEyeToTargetForLaser.bToBeDestroyed)
                                {
                                    if (iCounter < iCounterMaxToStage1)
                                    {
                                        iLaserStage = 1;
                                        iCounter = iCounterMaxToStage1;
                                    }
                                }

                                if (iCounter == iCounterMaxToClose)
                                {
                                    iLaserStage = 1;
                                    List<Enemy> ly = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.GhostShip_MiniEyeLaserVersion);
                                    foreach (Enemy e in ly)
                                    {
                                        ((MiniBounceEyeLaserpartyAI)e.xBehaviour).iLaserStage = 1;
                                    }
                                }
                                if (iCounter == iCounterMaxToStage1)
                                {
                                    List<Enemy> ly = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.GhostShip_MiniEyeLaserVersion);
                                    foreach (Enemy e in ly)
                                    {
                                        ((MiniBounceEyeLaserpartyAI)e.xBehaviour).iPrepareForLaunchCountdown = iCounterMaxToStage2 - iCounterMaxToStage1 + 30;
                                    }
                                    // The aim particle countdown is 620 - 510 + 30 = 140 draws,
                                    // for the boss and for every mini eye.
                                    iPrepareForLaunchCountdown = iCounterMaxToStage2 - iCounterMaxToStage1 + 30;
                                }
                                else if (iCounter == iCounterMaxToStage2)
                                {
                                    iLaserStage = 2;
                                    List<Enemy> ly = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.GhostShip_MiniEyeLaserVersion);
                                    foreach (Enemy e in ly)
                                    {
                                        ((MiniBounceEyeLaserpartyAI)e.xBehaviour).iLaserStage = 2;
                                    }
                                    CAS.Camera.SetShake(45);
                                }
                                else if (iCounter > iCounterMaxToStage2)
                                {
                                    // During firing, camera shake is kept at 25 or more.
                                    if (CAS.Camera.iCameraShake < 25)
                                    {
                                        CAS.Camera.SetShake(25);
                                    }
                                }
                                if (iCounter == iCounterMaxToCloseLasers)
                                {
                                    List<Enemy> ly = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.GhostShip_MiniEyeLaserVersion);
                                    foreach (Enemy e in ly)
                                    {
                                        ((MiniBounceEyeLaserpartyAI)e.xBehaviour).iLaserFadeOutCounter = 1;
                                    }
                                    iLaserFadeOutCounter = 1;
                                }

                                // Finish: the beam turns off, the boss returns to Chillin and
                                // every laser-party eye is killed.
                                if (iCounter == iCounterMaxToLockEye)
                                {
                                    iLaserStage = 0;
                                    enCurrentAction = Action.Chillin;
                                    List<Enemy> ly = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.GhostShip_MiniEyeLaserVersion);
                                    foreach (Enemy e in ly)
                                    {
                                        ((MiniBounceEyeLaserpartyAI)e.xBehaviour).iLaserStage = 0;
                                        ((MiniBounceEyeLaserpartyAI)e.xBehaviour).Kill();
                                    }
                                }

                                // While the beam fires and this boss is the endpoint, a red
                                // explosion appears at the end point every 4th update.
                                if (iLaserStage == 2 && iCounter < iCounterMaxToCloseLasers && this.bIsLaserEndpoint && iLaserStage == 2 && iCounter % 4 == 0)
                                {
                                    Program.game._EffectMaster_AddEffect(new SortedAnimated(this.v2LaserEndPoint, SortedAnimated.SortedAnimatedEffects.ExplosionRed));
                                }
                            }
                            else if (enCurrentAction == Action.FlipperBouncing)
                            {
                                // Dash speed: before the first wall 16 - 10 * iCounter / 30, so 11
                                // px at update 15 and 6 at update 30. After the first wall it is
                                // 6, and with shockwaves it is 3.
                                float fMoveMod = 6f;
                                if (!bHasHitFirstWallInBounce)
                                {
                                    fMoveMod = 16 - 10 * (float)(iCounter / 30f);
                                }
                                if (bSpawnShockwavesOnBounce)
                                {
                                    fMoveMod = 3f;
                                }

                                xOwner.xTransform.v2Pos += v2RandMoveDir * fMoveMod;

                                rcEye.fMaxRotationSpeed = 0.4f;

                                #region Smoky Nudels

                                #region Wind smoke

                                // Slide dust uses the dash direction's reverse angle plus pi to
                                // pick one of six angle bands, which decides which slide effects
                                // show, their offsets and their sorting heights.
                                float fDirectionRad = Utility.Vector2ToRadiansReverse(v2RandMoveDir) + (float)Math.PI;
                                if (fDirectionRad >= (MathHelper.PiOver2 + 1.5f) && fDirectionRad < (MathHelper.Pi + 1.5f))
                                {
                                    xSlideEffectLeft.xRenderComponent.v2OffsetRenderPos = new Vector2(17f, 8f);
                                    xSlideEffectRight.xRenderComponent.fAlpha = 0f;
                                    xSlideEffectLeft.xRenderComponent.fAlpha = 1f;
                                    xSlideEffectLeft.xRenderComponent.fVirtualHeight = 8f;
                                }
                                else if (fDirectionRad >= (MathHelper.Pi + 1.5f) && fDirectionRad < (MathHelper.TwoPi - 1.5f))
                                {
                                    xSlideEffectLeft.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, 10f);
                                    xSlideEffectRight.xRenderComponent.v2OffsetRenderPos = xSlideEffectLeft.xRenderComponent.v2OffsetRenderPos;
                                    xSlideEffectLeft.xRenderComponent.fAlpha = 1f;
                                    xSlideEffectRight.xRenderComponent.fAlpha = 1f;
                                    xSlideEffectLeft.xRenderComponent.fVirtualHeight = 8f;
                                    xSlideEffectRight.xRenderComponent.fVirtualHeight = 8f;
                                }
                                else if (fDirectionRad >= (MathHelper.TwoPi - 1.5f) || fDirectionRad < 1.5f)
                                {
                                    xSlideEffectRight.xRenderComponent.v2OffsetRenderPos = new Vector2(-17f, 8f);
                                    xSlideEffectRight.xRenderComponent.fAlpha = 1f;
                                    xSlideEffectLeft.xRenderComponent.fAlpha = 0f;
                                    xSlideEffectRight.xRenderComponent.fVirtualHeight = 8f;
                                }
                                else if (fDirectionRad >= 1.5f && fDirectionRad < (MathHelper.PiOver2 - 0.5f))
                                {
                                    xSlideEffectRight.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, 6f);
                                    xSlideEffectLeft.xRenderComponent.v2OffsetRenderPos = new Vector2(-11f, 6f);
                                    xSlideEffectRight.xRenderComponent.fAlpha = 1f;
                                    xSlideEffectLeft.xRenderComponent.fAlpha = 1f;
                                    xSlideEffectLeft.xRenderComponent.fVirtualHeight = 8f;
                                    xSlideEffectRight.xRenderComponent.fVirtualHeight = -8f;
                                }
                                else if (fDirectionRad >= (MathHelper.PiOver2 - 0.5f) && fDirectionRad < (MathHelper.PiOver2 + 0.5f))
                                {
                                    xSlideEffectRight.xRenderComponent.v2OffsetRenderPos = new Vector2(3f, 3f);
                                    xSlideEffectLeft.xRenderComponent.v2OffsetRenderPos= new Vector2(-2f, 3f);
                                    xSlideEffectRight.xRenderComponent.fAlpha = 1f;
                                    xSlideEffectLeft.xRenderComponent.fAlpha= 1f;
                                    xSlideEffectLeft.xRenderComponent.fVirtualHeight = -14f;
                                    xSlideEffectRight.xRenderComponent.fVirtualHeight = -14f;
                                }
                                else if (fDirectionRad >= (MathHelper.PiOver2 + 0.5f) && fDirectionRad < (MathHelper.PiOver2 + 1.5f))
                                {
                                    xSlideEffectRight.xRenderComponent.v2OffsetRenderPos = new Vector2(11f, 6f);
                                    xSlideEffectLeft.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, 6f);
                                    xSlideEffectRight.xRenderComponent.fAlpha = 1f;
                                    xSlideEffectLeft.xRenderComponent.fAlpha = 1f;
                                    xSlideEffectLeft.xRenderComponent.fVirtualHeight = -8f;
                                    xSlideEffectRight.xRenderComponent.fVirtualHeight = 8f;
                                }
                                #endregion

                                // Two smoke puffs per update, tied to the owner's transform and
                                // scattered in a flattened 20 px ellipse.
                                for (int i = 0; i < 2; i++)
                                {
                                    SortedAnimated.SortedAnimatedEffects enSmoke = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_Slide_SmokeBig;
                                    if (CAS.RandomInVisual.Next(2) == 0)
                                    {
                                        enSmoke = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_Slide_SmokeSmall;
                                    }
                                    SortedAnimated eff = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, enSmoke));
                                    eff.xRenderComponent.fVirtualHeight = -1f;
                                    eff.xRenderComponent.xTransform = xOwner.xTransform;
                                    eff.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 20f * new Vector2(1f, 0.6f) + new Vector2(0f, 3f);

                                }

                                #region Delayed Move back
                                // Before the first wall, two more puffs appear 4 px behind the
                                // boss, started 12 ticks into their animation.
                                if (!bHasHitFirstWallInBounce)
                                {
                                    for (int i = 0; i < 2; i++)
                                    {
                                        SortedAnimated.SortedAnimatedEffects enSmoke = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_Slide_SmokeBig;
                                        if (CAS.RandomInVisual.Next(2) == 0)
                                        {
                                            enSmoke = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_Slide_SmokeSmall;
                                        }
                                        SortedAnimated eff = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos - v2RandMoveDir * 4f, enSmoke));
                                        eff.xRenderComponent.fVirtualHeight = -1f;
                                        eff.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 20f * new Vector2(1f, 0.6f) + new Vector2(0f, 3f);
                                        eff.xRenderComponent.AsAnimated().fPassedTicks = 12f;
                                    }
                                }
                                #endregion

                                // An afterimage is added each update; fGhostTimeMod is 0.38 before
                                // the first wall and 0.3 after it.
                                float fGhostTimeMod = 0.38f;
                                if (bHasHitFirstWallInBounce)
                                {
                                    fGhostTimeMod = 0.3f;
                                }
                                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, 0.03f, fGhostTimeMod, 0f));

                                #endregion

                                // The pupil looks 20 px ahead along the dash.
                                xWallBounceScanningTransform.v2Pos = xOwner.xTransform.v2Pos + v2RandMoveDir * 20f;
                            }
                            #endregion
                            #region Jump attacks
                            // Intro jump: for the first 20 updates the shadow stays hidden. After
                            // that the body lerps by (iCounter - 20) / 32 with a lift of up to 30
                            // px, except once Jump_Open reaches frame 3, when only the shadow is
                            // hidden.
                            if (enCurrentAction == Action.Jumpin || enCurrentAction == Action.JumpinIntoSocket)
                            {
                                int iJumpDuration = 32;
                                if (iCounter > 20)
                                {
                                    bool bReadyForLightningStrike = xOwner.xRenderComponent.iActiveAnimation == (ushort)AnimationsKey.Jump_Open && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 3;
                                    if (bReadyForLightningStrike)
                                    {
                                        rcShadow.fAlpha = 0f;
                                    }
                                    else
                                    {
                                        rcShadow.fAlpha = 1f;
                                        float fSlideValue = (iCounter - 20) / (float)iJumpDuration;

                                        float fAdjust = Utility.Percent_RealAndragrad(fSlideValue);

                                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = -(fAdjust) * 30f;
                                        xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2JumpTarget, fSlideValue);
                                    }
                                }
                                else
                                {
                                    rcShadow.fAlpha = 0f;
                                }
                            }
                            #endregion
                        }
                    }
                    #endregion
                }
            }
            #endregion
        }
    }
