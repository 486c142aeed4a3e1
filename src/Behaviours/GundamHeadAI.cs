/*
 * Runs a boss head made of many parts. OnCreation spawns the body, wall screens, six rocket
 * launchers, vents, stomach and countdown as effects at fixed room coordinates, and OnUpdate then
 * advances several counters once per frame. The main state machine lives in enCurrentAction with
 * iCounter; beside it run an overheat sub-sequence (iOverHeatPhase), numbered bullet-hell phases
 * (iBulletHellPhase), a missile countdown with per-launcher cooldowns, and a laser stepped by
 * UpdateLaser. Public hooks such as SmashIsDown, PrepareForSmash, BashDown, KillingBlowOnHands and
 * HandIsPissed let outside code move the fight on, while the head drives its two hand behaviours
 * itself. The server makes every decision and mirrors it to clients through numbered instructions
 * and marker-tagged messages; clients run the same OnUpdate from OnClientUpdate, where NetworkRole
 * guards skip the server-only parts. OnCreation must run before any update or instruction, since
 * both dereference the parts it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Windows.Forms;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Nearly every timed step in this class compares a counter that grows by one per OnUpdate (or
    /// per OnClientUpdate for the client-only steps). The frame numbers in these comments therefore
    /// count update ticks since that counter was last reset.
    /// </summary>
    public class GundamHeadAI : EnemyBehaviour
    {
        #region client
        /// <summary>
        /// Container for client-side state; one instance is held in the xClienStuff field.
        /// </summary>
        public class ClientUnique
        {
            public int iMissileCounter;
        }
        #endregion

        #region fields
        /// <summary>
        /// Values of the main state machine held in enCurrentAction. OnUpdate has dedicated
        /// branches only for SmashDown, EndOfSmashLightningTime and BULLETSSSSS. Every other value
        /// falls into the final server branch, and that branch acts only while the value is Chillin
        /// or while a laser or missile cycle is running.
        /// </summary>
        public enum GundamAction { Chillin, WantSmashDown, SmashDown, EndOfSmashLightningTime, ReturnToBusiness, BULLETSSSSS, FinalSmashDown, PreparingForOverheat }
        /// <summary>
        /// Frame counter for the current action and for the overheat sub-sequence. It is
        /// incremented once per OnUpdate and set back to 0 at every action or overheat-phase
        /// change, so checks such as == 200 or == 224 measure ticks since that change. The
        /// head-turn (every 5), vent (every 300) and missile-fire (every iFreq) timers also read
        /// it.
        /// </summary>
        public int iCounter = 0;

        private int iNextHardUpdate = 0;

        /// <summary>
        /// Set on the first active OnUpdate so that one-time setup runs only once: locking onto the
        /// local player and overriding the client spawn point.
        /// </summary>
        private bool bInited = false;
        private bool bInFastMode = false;
        private bool bGonnaDie = false;

        public float fAggroDistance = 250f;
        private float fMinAttackDistance = 35f;

        private byte byEngageDir = 4;

        #region parts
        /// <summary>
        /// Body sprite. OnCreation binds it to the owner's transform so it moves with the head.
        /// After the lightning sequence, the server waits until this sprite's active animation is
        /// back to 0 before choosing the next action.
        /// </summary>
        public SortedAnimated xBody;
        public SortedAnimated xStomach;
        /// <summary>
        /// Beam effect of the laser. It is created when the laser enters stage 2 and set to null at
        /// the end of stage 3, so it is null whenever the laser is idle or still charging.
        /// </summary>
        public SortedAnimated xStomachBeam;

        /// <summary>
        /// The six launchers. GetRocketAsInt and GetIntAsRocket map them to indices 0 to 5 (left A,
        /// B, C, then right A, B, C). Those indices select entries in liRocketCooldowns, travel to
        /// clients in instruction 2, and match the values 0 to 5 used by rocket animation events in
        /// OnAnimationCallback.
        /// </summary>
        public SortedAnimated xLeftRocketA;
        public SortedAnimated xLeftRocketB;
        public SortedAnimated xLeftRocketC;
        public SortedAnimated xRightRocketA;
        public SortedAnimated xRightRocketB;
        public SortedAnimated xRightRocketC;

        /// <summary>
        /// Effect shown while a bullet hell runs. It is created at tick 250 of bullet-hell phase 1
        /// and switched to animation 2 at tick 40 of the endings or in PrepareForSmash. It stays
        /// null until the first bullet hell reaches that tick, which is why readers check it for
        /// null.
        /// </summary>
        public SortedAnimated xBulletHellSymbol;

        /// <summary>
        /// Vent sprites, created fully transparent in OnCreation. An animation event with value 1
        /// makes them visible, and while the head is Chillin their animation 0 is restarted every
        /// 300 ticks.
        /// </summary>
        public SortedAnimated xVentilLeft;
        public SortedAnimated xVentilRight;

        /// <summary>
        /// The three wall screens. Their animations change at each stage: 3 when the smash window
        /// opens, 5 at the lightning strike, 6 at overheat, 9 at death, and 8, 10, 12 and 13 on the
        /// right screen for the countdown and the missile lock-on.
        /// </summary>
        public SortedAnimated xLeftScreen;
        public SortedAnimated xMidScreen;
        public SortedAnimated xRightScreen;
        public SortedAnimated xEndAmulet;

        /// <summary>
        /// Handles of cues that have to be stopped later. The laser cue is stopped when the beam
        /// ends. The bullet-hell loop is stopped and cleared at tick 40 of ending phase 100 or 101.
        /// </summary>
        private SoundSystem.CueWrapper xLaserSoundWrapper;
        private SoundSystem.CueWrapper xBulletHellBaseSoundWrapper;

        /// <summary>
        /// Countdown drawn on the right screen with the screen's transform. Its iCountDown starts
        /// at 1600 in OnCreation. It is registered for drawing when overheat phase 1 ends, falls by
        /// one per tick during overheat phases 2 and 3, and is unregistered at tick 180 of phase 4.
        /// </summary>
        public GundamScreenNumbersRC xScreenCountDown;

        /// <summary>
        /// Given to each player caught in the left or right strike rectangle at lightning tick 224,
        /// together with jump progress 7. Nothing in this class assigns these two fields.
        /// </summary>
        public JumpDown xLeftJumpDown;
        public JumpDown xRightJumpDown;

        /// <summary>
        /// When a client sets this, its next OnClientUpdate sends an advanced message with marker 0
        /// and clears the flag. The server answers with a full state snapshot, which the client
        /// reads in OnAdvancedNetworkMessage.
        /// </summary>
        public bool bSendClientQuery = false;
        #endregion

        /// <summary>
        /// Hand behaviours driven by the head through StartEndOfSmash, DisablePhasePlate, LiftHand
        /// and EndSmash, and serialized into snapshots through WriteInfo and ReadInfo. The right
        /// hand's HP and max HP are also written into the snapshot directly.
        /// </summary>
        public GundamHandAI xRightHand;
        public GundamHandAI xLeftHand;
        /// <summary>
        /// The mirror version fights in another room: its rockets hit inside recMissileTargetRec,
        /// it wears its launchers as a backpack and two Elmevo hands fight beside it.
        /// </summary>
        public bool bMirrorVer = false;
        /// <summary>
        /// Area where rockets without a bonus target land. FireRocket picks a random integer point
        /// inside it: with the default (148, 291, 343, 105), X falls in 148..490 and Y in 291..395.
        /// </summary>
        public Rectangle recMissileTargetRec = new Rectangle(148, 291, 343, 105);
        /// <summary>
        /// Filled by SetUpElmevoHands and null until then.
        /// </summary>
        public ElmevoHandAI xLeftElmevoHand;
        public ElmevoHandAI xRightElmevoHand;
        #endregion

        #region properties
        /// <summary>
        /// True once HP is below half of max, using integer division (max 1001 gives 500, so 499 HP
        /// counts and 500 does not). While true, the missile countdown starts the laser when it
        /// reaches 240, so the beam and the salvo overlap.
        /// </summary>
        public bool bSynchLaserWithMissiles
        {
            get
            {
                return xOwner.xBaseStats.iHP < xOwner.xBaseStats.iMaxHP / 2;
            }
        }
        /// <summary>
        /// Always 2 or 3. The ternary gives 2 when five times the fraction of HP lost times
        /// iBaseDifficulty is above zero, otherwise 1, and then 1 is added. At full HP the loss is
        /// 0, so the stage is 2; at half HP with iBaseDifficulty 1, 5 × 0.5 × 1 = 2.5 &gt; 0 gives
        /// 3. It sets salvo size (4 + stage × 4, so 12 or 16 rockets) and rocket speed.
        /// </summary>
        public int iAngerStage
        {
            get
            {
                return (5f * (1f - (xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP)) * GameSessionData.iBaseDifficulty > 0f ? 2 : 1) + 1;
            }
        }
        #endregion

        #region stored for laser
        /// <summary>
        /// Damaging part of the laser. Only the server builds and registers it, at tick 85 of laser
        /// stage 2. It is unregistered and set to null when the beam stops, so clients always see
        /// null here.
        /// </summary>
        private AttackPhase xLaserAP;
        /// <summary>
        /// Laser stage: 0 idle, 1 charging for 72 ticks, 2 beam for 420 ticks with damage from tick
        /// 85, 3 wind-down for 20 ticks, then back to 0.
        /// </summary>
        public int iLaserPhaser = 0;
        /// <summary>
        /// Ticks spent in the current laser stage; set back to 0 at every stage change.
        /// </summary>
        private int iLaserCounter = 0;
        /// <summary>
        /// The laser starts when this is 0 or less while the laser is idle. Nothing in this class
        /// counts it down: it is zeroed by the missile sync, by bullet phases 13, 22 and 32, or by
        /// instruction 4, and reset to 600 − 40 × DifficultySetting when a beam finishes.
        /// </summary>
        private int iFireLaserCooldown = 600;
        #endregion

        #region missiles
        /// <summary>
        /// Missile stage. On the server: 10 means the launchers are opening, 1 fires one rocket
        /// every iFreq ticks, 2 means closing after the last rocket, and 0 is idle. On clients, 1
        /// and 2 play the opening and closing animations started by instructions 0 and 1.
        /// </summary>
        public int iMissileCycle = 0;
        /// <summary>
        /// Player picked by the lock-on roulette. While set, FireRocket aims at that player's
        /// current position instead of a random point, and the firing interval is cut by a sixth.
        /// </summary>
        public WorldActor xBonusMissileTarget;
        /// <summary>
        /// Marker that follows the player highlighted during lock-on by taking that player's
        /// transform.
        /// </summary>
        public SortedAnimated xMissileTargetTracker;
        private bool bLastMissileFiredOnTarget = false;
        /// <summary>
        /// Roulette state: the player slot (0 to 3) highlighted now, how many hops remain, and a
        /// tick counter that makes a hop every 20 ticks.
        /// </summary>
        private int iMissileLock_PlayerNumberTargetedNow = 0;
        private int iMissileLock_NumberOfSwitches = 0;
        private int iMissileLock_Counter = 0;
        /// <summary>
        /// Countdown for the missile sequence, decremented each tick while Chillin or while a salvo
        /// runs. Events fire at exact values: 240, 100, 50, 30, 10 and −30, then −10010, −10030 and
        /// −10050 once the salvo ends. Starting at 400, the first salvo opens after 350 decrements.
        /// </summary>
        private int iFireMissileCooldown = 400;
        /// <summary>
        /// Rockets left in the current salvo. It is set to 4 + iAngerStage × 4 when the launchers
        /// open and capped at 6 by KillingBlowOnHands.
        /// </summary>
        private int iMissilesToFire = 6;
        #endregion

        #region SmashStuff
        public GundamAction enCurrentAction = GundamAction.Chillin;
        /// <summary>
        /// Players caught by the lightning strike at tick 224. If it is still empty after that
        /// check, the preferred game-over tips are cleared; it is emptied at tick 276.
        /// </summary>
        private List<WorldActor> lxActorsToDamage = new List<WorldActor>();
        #endregion
        #region OverheatStuff
        /// <summary>
        /// Overheat sub-sequence, checked before the action branches and therefore running beside
        /// any action. 1 is the body flicker and screen setup (110 ticks), 2 a 10-tick wait that
        /// starts the final bullet hell, 3 smoke that thickens until bullet phase 101 ends, and 4
        /// the death smoke and cutscene trigger. 0 means inactive.
        /// </summary>
        private int iOverHeatPhase = 0;
        private Color cOverheatSmoke = Color.DarkGray;
        #endregion
        #region Behaviour Methods
        /// <summary>
        /// Called when the smash lands. With HP left it starts SmashDown, which the server ends at
        /// tick 300 or earlier. At 0 HP it skips that window and starts overheat phase 1 straight
        /// away. Both paths reset iCounter and switch the body to animation 1.
        /// </summary>
        public void SmashIsDown()
        {
            if (xOwner.xBaseStats.iHP > 0)
            {
                enCurrentAction = GundamAction.SmashDown;
                iCounter = 0;

                xBody.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {
                // At zero HP the screens switch to animation 6 and the overheat cue plays. Phase 1
                // then times its flicker from this iCounter reset, starting at tick 25.
                enCurrentAction = GundamAction.PreparingForOverheat;
                iCounter = 0;
                xBody.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                iOverHeatPhase = 1;

                xLeftScreen.xRenderComponent.AsAnimated().SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
                xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
                xMidScreen.xRenderComponent.AsAnimated().SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);

                Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_Overheat_D");
            }
        }
        /// <summary>
        /// Straps the six launchers to the head: each follows the head's transform, keeping its
        /// place relative to the body anchor (236, 166).
        /// </summary>
        public void GiveBackpack()
        {
            // Each launcher's world position minus this anchor becomes an extra render offset, so
            // after it takes the head's transform it still draws in the same place relative to the
            // head. For example, right launcher C at (405, 166) gains an offset of (169, 0).
            Vector2 v2BodyAnchor = new Vector2(236f, 166f);
            foreach (SortedAnimated xRocket in new SortedAnimated[] { xLeftRocketA, xLeftRocketB, xLeftRocketC, xRightRocketA, xRightRocketB, xRightRocketC })
            {
                // The offset must be read from the launcher's own transform before the next lines
                // replace that transform with the head's.
                xRocket.xRenderComponent.v2OffsetRenderPos += xRocket.xTransform.v2Pos - v2BodyAnchor;
                xRocket.xTransform = xOwner.xTransform;
                xRocket.xRenderComponent.xTransform = xOwner.xTransform;
            }
        }

        /// <summary>
        /// Takes the two Elmevo hands into this fight as a tandem, resting at the given points
        /// inside this boss's home rectangle; they wait inactive until the battle wakes them.
        /// </summary>
        public void SetUpElmevoHands(Enemy xLeft, Enemy xRight, Vector2 v2LeftRestingPos, Vector2 v2RightRestingPos)
        {
            // Both enemies must carry ElmevoHandAI behaviours: the 'as' casts give null for any
            // other behaviour, and the assignments that follow would then fail.
            xLeftElmevoHand = xLeft.xBehaviour as ElmevoHandAI;
            xRightElmevoHand = xRight.xBehaviour as ElmevoHandAI;
            xLeftElmevoHand.v2DefaultRestingPos = v2LeftRestingPos;
            xRightElmevoHand.v2DefaultRestingPos = v2RightRestingPos;
            xLeftElmevoHand.enOrientation = ElmevoHandAI.Orientation.Left;
            xRightElmevoHand.enOrientation = ElmevoHandAI.Orientation.Right;
            // Each hand is linked to the other as its tandem partner, with the left and right
            // orientations set just above.
            xLeftElmevoHand.xTandemHand = xRightElmevoHand;
            xRightElmevoHand.xTandemHand = xLeftElmevoHand;
            xLeftElmevoHand.recHomeRectangle = xRightElmevoHand.recHomeRectangle = recHomeRectangle;
            xLeftElmevoHand.bActive = xRightElmevoHand.bActive = false;
        }
        #endregion Behaviour METHODS
        #region GENERIC METHODS
        private Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// The head starts untargetable. PrepareForSmash and BashDown open it up; lightning tick
        /// 200 and ReviveHands close it again.
        /// </summary>
        public GundamHeadAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            xOwner.xBaseStats.bUntargetable = true;
        }
        /// <summary>
        /// Builds every visual part as an effect at fixed room coordinates and links the launchers
        /// and body to the owner. It also fills liRocketCooldowns, which OnUpdate and FireMissile
        /// index from their first call, so this must run first.
        /// </summary>
        public override void OnCreation()
        {
            StaticRenderComponent xBackWall = null;
            StaticRenderComponent xMidWall = null;
            StaticRenderComponent xSecondWall = null;
            // Wall sprites exist only in RogueLike mode; the back wall is the side texture drawn
            // mirrored.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                xBackWall = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Gundam/Walls/Side"));
                xBackWall.enSpriteEffect = SpriteEffects.FlipHorizontally;
                xSecondWall = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Gundam/Walls/Side"));

                xMidWall = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Gundam/Walls/Front"));
            }

            // Screens are made in every mode. In RogueLike the walls built above are attached to
            // their transforms with fixed offsets.
            xMidScreen = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(247f, 90f), SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_BossFrontScreen, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xLeftScreen = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(95f, 103f), SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_BossSideScreenLeft, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xRightScreen = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(436f, 103f), SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_BossSideScreenRight, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                // Each wall takes a screen's transform: back wall with the left screen, front wall
                // with the middle screen, second side wall with the right screen.
                xBackWall.xTransform = xLeftScreen.xTransform;
                xMidWall.xTransform = xMidScreen.xTransform;
                xSecondWall.xTransform = xRightScreen.xTransform;
                xMidWall.v2OffsetRenderPos = new Vector2(-12f, -25f);
                xSecondWall.v2OffsetRenderPos = new Vector2(-11f, -25f);
                xBackWall.v2OffsetRenderPos = new Vector2(-25f, -25f);
                // Registered once they have their transforms: the room loads on its own thread
                // while the playfield is drawn, and a wall drawn without one threw.
                Program.game.xRenderMaster.RegisterBackground(xBackWall);
                Program.game.xRenderMaster.RegisterBackground(xMidWall);
                Program.game.xRenderMaster.RegisterBackground(xSecondWall);
            }

            // Launchers are placed in mirrored pairs around the head: C at x 236 and 405
            // outermost, B at 247 and 394, A at 266 and 375 innermost. The rocket start points in
            // OnAnimationCallback follow the same order.
            xLeftRocketC = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(236f, 166f), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketLauncherC, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xRightRocketC = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(405f, 166f), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketLauncherF, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

            xLeftRocketB = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(247f, 167f), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketLauncherB, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xRightRocketB = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(394f, 167f), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketLauncherE, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

            xLeftRocketA = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(266f, 168f), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketLauncherA, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xRightRocketA = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(375f, 168f), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketLauncherD, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));


            // The owner's own sprite starts invisible. The body effect takes over the owner's
            // transform so both move together, and an animation event with value 1 later makes the
            // owner, vents and stomach visible.
            xOwner.xRenderComponent.fAlpha = 0f;
            xBody = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(236f, 166f), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamBody, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xBody.xTransform = this.xOwner.xTransform;
            xBody.xRenderComponent.xTransform = xOwner.xTransform;
            xBody.xRenderComponent.AsAnimated().xOwnerObject = xOwner;
            xBody.xRenderComponent.AsAnimated().SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);

            xVentilLeft = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(259f, 230f), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamVentilLeft, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xVentilRight = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(342f, 230f), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamVentilRight, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            // Vents and stomach start at alpha 0 and are revealed together with the owner.
            xVentilLeft.xRenderComponent.fAlpha = 0f;
            xVentilRight.xRenderComponent.fAlpha = 0f;
            xStomach = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(295f, 206f), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamStomach, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xStomach.xRenderComponent.fAlpha = 0f;

            xScreenCountDown = new GundamScreenNumbersRC(Program.game.xLevelMaster.contRegionContent, xRightScreen.xTransform);
            xScreenCountDown.iCountDown = 1600;

            (xLeftRocketA.xRenderComponent as AnimatedRenderComponent).xOwnerObject = xOwner;
            (xLeftRocketB.xRenderComponent as AnimatedRenderComponent).xOwnerObject = xOwner;
            (xLeftRocketC.xRenderComponent as AnimatedRenderComponent).xOwnerObject = xOwner;
            (xRightRocketA.xRenderComponent as AnimatedRenderComponent).xOwnerObject = xOwner;
            (xRightRocketB.xRenderComponent as AnimatedRenderComponent).xOwnerObject = xOwner;
            (xRightRocketC.xRenderComponent as AnimatedRenderComponent).xOwnerObject = xOwner;


            xMissileTargetTracker = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketTrackingTarget, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

            // One cooldown slot per launcher, indexed as in GetRocketAsInt. All start at 0, so
            // every launcher is ready at once. OnUpdate decrements all six every tick without
            // clamping, so idle slots drift below zero.
            for (int i = 0; i < 6; i++)
            {
                liRocketCooldowns.Add(0);
            }
        }

        #region DeathOverride
        /// <summary>
        /// When killed, the head gains ultimate guard. If this happens during SmashDown, both hands
        /// start their end of smash and the lightning sequence begins from tick 0 without waiting
        /// for tick 300. The zero HP is then handled at ticks 336 and 342 and after, leading into
        /// overheat.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            xOwner.xBaseStats.bUltimateGuard = true;
            if (this.enCurrentAction == GundamAction.SmashDown)
            {
                this.xRightHand.StartEndOfSmash();
                this.xLeftHand.StartEndOfSmash();
                this.enCurrentAction = GundamAction.EndOfSmashLightningTime;
                this.iCounter = 0;
            }
        }
        #endregion


        /// <summary>
        /// Sets base max HP to the current max times 0.35 + 0.65 per player (truncated to int): 1
        /// player keeps 1.0, 2 players get 1.65, 4 get 2.95. For example, 2000 HP with 3 players
        /// becomes 4600. HP is then refilled to max.
        /// </summary>
        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * (0.35f + 0.65f * iNumberOfPlayers));
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
        }

        #region OnAttackHit
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }
        #endregion
        #region OnHitByAttack
        /// <summary>
        /// Alternates between 18 and 19 so that consecutive hits swap between the two damage
        /// animations. It starts at 19, so the first hit plays 18.
        /// </summary>
        int iPrevDMGAnim = 19;
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // The flinch plays only without ultimate guard and only while the owner's current
            // animation is 18, 19 or 20. Instruction 9 repeats the same choice on clients,
            // checking the animation range but not the guard.
            if (!xOwner.xBaseStats.bUltimateGuard && xOwner.xRenderComponent.iActiveAnimation <= 20 && xOwner.xRenderComponent.iActiveAnimation >= 18)
            {
                if (iPrevDMGAnim != 18)
                {
                    iPrevDMGAnim = 18;
                    xOwner.xRenderComponent.SwitchAnimation(18, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    iPrevDMGAnim = 19;
                    xOwner.xRenderComponent.SwitchAnimation(19, Animation.CancelOptions.IgnoreIfPlaying);
                }
                SendClientInstruction(9, new float[] { });
            }
            base.OnHitByAttack(xAtColData, xAtPhase);
        }
        #endregion
        #endregion GENERIC METHODS
        #region GENERIC CLIENT
        #region GENERIC UTILITY

        /// <summary>
        /// Server-side switch of the bullet-hell phase and its counter. Clients are sent the start
        /// counter plus 4, and instruction 6 applies that value there directly. Calls on a client
        /// do nothing.
        /// </summary>
        private void ChangeBulletHellPhase(int iPhase, int iCounterStartAt)
        {
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                iBulletHellPhase = iPhase;
                iBulletHellCounter = iCounterStartAt;
                this.SendClientInstruction(6, new float[] { iPhase, iCounterStartAt + 4 });
            }
        }
        #endregion
        #region adv
        /// <summary>
        /// The first byte selects the payload. Marker 0 is a client's snapshot request on the
        /// server, answered with a snapshot; on a client, marker 0 is that snapshot, read in
        /// exactly the order the server writes it, so any field change must be made on both sides.
        /// Marker 1 carries the parameters of a homing volley.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byMarker = msg.ReadByte();
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (byMarker == 0)
                {
                    this.bActive = msg.ReadBoolean();
                    xOwner.xBaseStats.iBaseMaxHP = msg.ReadInt32();
                    xOwner.xBaseStats.iHP = msg.ReadInt32();
                    xRightHand.xOwner.xBaseStats.iBaseMaxHP = msg.ReadInt32();
                    xRightHand.xOwner.xBaseStats.iHP = msg.ReadInt32();
                    // Action and counter are copied as they are, so the client resumes the
                    // server's timed sequence at the same tick.
                    this.enCurrentAction = (GundamAction)msg.ReadInt32();
                    this.iCounter = msg.ReadInt32();

                    xOwner.xRenderComponent.SwitchAnimation(msg.ReadUInt16(), Animation.CancelOptions.IgnoreIfPlaying);

                    // Hand data follows in the same left-then-right order in which the server
                    // calls WriteInfo.
                    this.xLeftHand.ReadInfo(msg);
                    this.xRightHand.ReadInfo(msg);
                }
                else if (byMarker == 1)
                {
                    // The target player is looked up by connection id. If this client does not
                    // know that player, the volley is skipped and the rest of the message is left
                    // unread.
                    long lgPlayerID = msg.ReadInt64();
                    if (Program.game.dixPlayers.ContainsKey(lgPlayerID))
                        this.FireDelayedHomingBulletClient(Program.game.dixPlayers[lgPlayerID], msg.ReadInt32(), msg.ReadSingle(), msg.ReadSingle(), msg.ReadUInt16());

                }
            }
            else // me SERVER
            {
                if (byMarker == 0)
                {
                    OutMessage msgSent = CreateMessage();
                    msgSent.Write((byte)0);
                    // The order of these writes is the contract with the client branch above.
                    msgSent.Write(this.bActive);
                    msgSent.Write(xOwner.xBaseStats.iBaseMaxHP);
                    msgSent.Write(xOwner.xBaseStats.iHP);
                    msgSent.Write(xRightHand.xOwner.xBaseStats.iBaseMaxHP);
                    msgSent.Write(xRightHand.xOwner.xBaseStats.iHP);
                    msgSent.Write((int)this.enCurrentAction);
                    msgSent.Write(this.iCounter);
                    msgSent.Write(xOwner.xRenderComponent.iActiveAnimation);
                    this.xLeftHand.WriteInfo(msgSent);
                    this.xRightHand.WriteInfo(msgSent);
                    SendMessage(msgSent);
                }

            }
        }
        #endregion
        #region instruct
        /// <summary>
        /// Client mirror of server decisions, selected by id. 0 and 1 open and close the launchers,
        /// 2 plays the fire animation on a launcher index, 3 spawns a rocket from packed values, 4
        /// starts the laser, 5 starts the lightning, 6 sets a bullet-hell phase, 7 starts overheat,
        /// 8 returns to Chillin, 9 plays a flinch, and 10 starts the lock-on roulette.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)  // missile cycle
            {
                // Setting the cooldown to 0 restarts the client's opening steps at ticks 10, 30
                // and 50 in OnClientUpdate.
                iMissileCycle = 1;
                this.iFireMissileCooldown = 0;
            }
            else if (byInstructionID == 1)
            {
                // Same restart for the closing steps of cycle 2.
                iMissileCycle = 2;
                this.iFireMissileCooldown = 0;
            }
            else if (byInstructionID == 2)
            {
                // The launcher index travels as a float and is truncated back to 0..5.
                int iPos = (int)afParams[0];
                this.GetIntAsRocket(iPos).xRenderComponent.AsAnimated().SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else if (byInstructionID == 3)
            {
                // FireRocket packs the values in this order: position X and Y, direction X and Y,
                // target X and Y, then speed.
                this.FireRocket(new Vector2(afParams[0], afParams[1]), new Vector2(afParams[2], afParams[3]), new Vector2(afParams[4], afParams[5]), afParams[6]);
            }
            else if (byInstructionID == 4)
            {
                // A zero cooldown with an idle stage makes the next UpdateLaser call start
                // charging.
                iFireLaserCooldown = 0;
                iLaserCounter = 0;
                iLaserPhaser = 0;
            }
            else if (byInstructionID == 5)
            {
                // Same lightning start as on the server, where it follows tick 300 or the early
                // exit of SmashDown.
                this.xRightHand.StartEndOfSmash();
                this.xLeftHand.StartEndOfSmash();
                this.enCurrentAction = GundamAction.EndOfSmashLightningTime;
                this.iCounter = 0;
            }
            else if (byInstructionID == 6)
            {
                Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_BulletHellStartup");
                this.iBulletHellPhase = (int)afParams[0];
                // Only phase 1 counts as a new bullet hell. Head animation 6 is played only while
                // the count is still 0, before the first one is counted.
                if (iBulletHellPhase == 1)
                {
                    if (iBulletHellsPassed == 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    iBulletHellsPassed++;
                }
                this.iBulletHellCounter = (int)afParams[1];
                this.enCurrentAction = GundamAction.BULLETSSSSS;
                // Head tracking is switched off when a bullet hell starts.
                bTurnHead = false;
            }
            else if (byInstructionID == 7)
            {
                // Client mirror of the overheat start; phase 1 then times itself from iCounter 0.
                this.enCurrentAction = GundamAction.PreparingForOverheat;
                iCounter = 0;
                iOverHeatPhase = 1;
            }
            else if (byInstructionID == 8)
            {
                // Return to the idle state with head animation 6 and a fresh counter.
                this.enCurrentAction = GundamAction.Chillin;
                xOwner.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
                iCounter = 0;
            }
            else if (byInstructionID == 9)
            {
                // Same flinch alternation as OnHitByAttack, without the ultimate-guard test.
                if (xOwner.xRenderComponent.iActiveAnimation <= 20 && xOwner.xRenderComponent.iActiveAnimation >= 18)
                {
                    if (iPrevDMGAnim != 18)
                    {
                        iPrevDMGAnim = 18;
                        xOwner.xRenderComponent.SwitchAnimation(18, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        iPrevDMGAnim = 19;
                        xOwner.xRenderComponent.SwitchAnimation(19, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
            }
            else if (byInstructionID == 10)
            {
                // Clients only animate the roulette. The resulting bonus target is chosen on the
                // server, which alone sets xBonusMissileTarget.
                iMissileLock_PlayerNumberTargetedNow = (int)afParams[0];
                iMissileLock_NumberOfSwitches = (int)afParams[1];
                this.xMissileTargetTracker.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                xMissileTargetTracker.xRenderComponent.xTransform = Program.game._Player_GetPlayerViewByNumber((byte)iMissileLock_PlayerNumberTargetedNow, true).xEntity.xTransform;
                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                iMissileLock_Counter = 0;
                xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }
        #endregion
        #endregion GENERIC CLIENT

        private int iNextMillipedeSpawn = 360;

        public List<int> liRocketCooldowns = new List<int>();

        /// <summary>
        /// HP fraction recorded by BashDown when the head becomes vulnerable. SmashDown compares it
        /// with the current fraction to end the window early after a large burst of damage.
        /// </summary>
        private float fHPPercentageAtStartOfElictricity = 1f;

        /// <summary>
        /// Head aim uses positions 0 to 6, with 3 centred. Every 5 ticks the current position moves
        /// one step toward the target and selects owner animation 100 + position.
        /// </summary>
        private bool bTurnHead = true;
        private int iCurrentHeadPos = 3;
        private int iTargetHeadPos = 3;
        /// <summary>
        /// Per-tick entry on clients. It sends a pending snapshot request, runs the shared OnUpdate
        /// (whose server-only branches are skipped), then plays the client-only roulette hops, the
        /// launcher open and close steps, and the laser.
        /// </summary>
        public override void OnClientUpdate()
        {
            // The request is sent before the bActive test, so an inactive client can still ask for
            // the snapshot that sets bActive.
            if (this.bSendClientQuery)
            {
                this.bSendClientQuery = false;
                OutMessage msgSent = CreateMessage();
                msgSent.Write((byte)0);
                SendMessage(msgSent);
            }
            if (!bActive)
                return;

            this.OnUpdate();
            // Every 20 ticks the highlight hops to the next occupied slot of the four, wrapping
            // around: from slot 3 it tries 0, then 1, and so on. After the last hop the tracker
            // switches to animation 2 and the right screen to 12.
            if (iMissileLock_NumberOfSwitches > 0)
            {
                iMissileLock_Counter++;
                if (iMissileLock_Counter % 20 == 0)
                {
                    iMissileLock_NumberOfSwitches--;
                    // Adding 1 modulo 4 wraps slot 3 back to slot 0.
                    byte byFound = (byte)((this.iMissileLock_PlayerNumberTargetedNow + 1) % 4);
                    PlayerView xView = Program.game._Player_GetPlayerViewByNumber(byFound, true);
                    while (xView == null)
                    {
                        byFound = (byte)((byFound + 1) % 4);
                        xView = Program.game._Player_GetPlayerViewByNumber(byFound, true);
                    }
                    iMissileLock_PlayerNumberTargetedNow = byFound;
                    xMissileTargetTracker.xRenderComponent.xTransform = Program.game._Player_GetPlayerViewByNumber((byte)iMissileLock_PlayerNumberTargetedNow, true).xEntity.xTransform;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    if (iMissileLock_NumberOfSwitches == 0)
                    {
                        this.xMissileTargetTracker.xRenderComponent.AsAnimated().SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                        xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
            }
            // Cycle 1 raises the launchers in pairs at ticks 10, 30 and 50 (A, then C, then B) and
            // returns to 0 after the last pair.
            if (iMissileCycle == 1)
            {
                iFireMissileCooldown++;
                if (iFireMissileCooldown == 10)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_MissilePipesAppear");
                    (xRightRocketA.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    (xLeftRocketA.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else if (iFireMissileCooldown == 30)
                {
                    (xRightRocketC.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    (xLeftRocketC.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else if (iFireMissileCooldown == 50)
                {
                    (xRightRocketB.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    (xLeftRocketB.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    this.iMissileCycle = 0;
                }
            }

            else if (iMissileCycle == 2)
            {
                // Cycle 2 lowers them in the same A, C, B order. The right screen moves from 12 to
                // 13 only if it still shows 12.
                iFireMissileCooldown++;
                if (iFireMissileCooldown == 10)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_MissilePipesAppear");
                    if (xRightScreen.xRenderComponent.AsAnimated().iActiveAnimation == 12)
                    {
                        xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    (xRightRocketA.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                    (xLeftRocketA.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else if (iFireMissileCooldown == 30)
                {
                    (xRightRocketC.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                    (xLeftRocketC.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else if (iFireMissileCooldown == 50)
                {
                    (xRightRocketB.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                    (xLeftRocketB.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                    this.iMissileCycle = 0;
                }
            }

            // On clients the laser steps here every tick, whatever the action.
            this.UpdateLaser();
        }

        /// <summary>
        /// Starts bullet-hell phase 1 from counter 0 on the server and announces it with
        /// instruction 6. The caller in OnUpdate increments iBulletHellsPassed afterwards.
        /// </summary>
        public void GoBulletHell(int iVariant)
        {
            iBulletHellPhase = 1;
            iBulletHellCounter = 0;
            this.enCurrentAction = GundamAction.BULLETSSSSS;
            bTurnHead = false;
            this.SendClientInstruction(6, new float[] { iBulletHellPhase, iBulletHellCounter });
        }

        /// <summary>
        /// Spawns one debris stone moving from v2Origin through v2Placement. Directions pointing
        /// down by more than 0.2 in Y lose 0.25 and are not normalized again, so (0, 1) becomes (0,
        /// 0.75). Speed is 3.5 to 4.5, lifetime 100 to 119 ticks, and animation speed 0.7 to 1.3,
        /// all drawn from the visual random sources.
        /// </summary>
        private void CreateSmashStone(Vector2 v2Origin, Vector2 v2Placement)
        {
            Vector2 v2Dir = v2Placement - v2Origin;
            v2Dir.Normalize();
            if (v2Dir.Y > 0.2f)
                v2Dir.Y -= 0.25f;
            SortedAnimated.SortedAnimatedEffects enStone = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamSmash_StoneB;
            // Each stone picks sprite A or B with equal chance.
            if (CAS.RandomInVisual.Next(2) == 0)
                enStone = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamSmash_StoneA;
            float fWarpRand = (float)Program.game.randomInVisual.NextDouble();
            SortedAnimated xStone = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Placement, enStone, v2Dir * (3.5f + (float)Program.game.randomInVisual.NextDouble() * 1f), 100 + CAS.RandomInVisual.Next(20), 25, 0.9f, SoG.RenderMaster.SubRenderLayer.Unregistered));
            xStone.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            (xStone.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fWarpRand * 0.6f;
        }

        /// <summary>
        /// Animation events pass their data in afAlterableValues. Value 0 fires a rocket from the
        /// launcher given by the second value (server only); 1 reveals the hidden parts; 10 plays
        /// the final smash with camera shake, seven stones and the amulet.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                // Clients skip the spawn and receive the rocket through instruction 3, which the
                // server's FireRocket sends.
                if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                    return;
                // Indices follow GetRocketAsInt: 0 to 2 are left A, B and C, and 3 to 5 are right
                // A, B and C. Outer launchers tilt further sideways, from (0, −1) on the inner
                // pair to ±0.35 on the outer pair.
                if (xIns.xEvent.afAlterableValues[1] == 0f)
                    this.FireRocket(new Vector2(266f, 139f), new Vector2(0f, -1f));
                else if (xIns.xEvent.afAlterableValues[1] == 1f)
                    this.FireRocket(new Vector2(247f, 151f), new Vector2(-0.1f, -0.9f));
                else if (xIns.xEvent.afAlterableValues[1] == 2f)
                    this.FireRocket(new Vector2(231f, 133f), new Vector2(-0.35f, -0.7f));
                else if (xIns.xEvent.afAlterableValues[1] == 3f)
                    this.FireRocket(new Vector2(374f, 139f), new Vector2(0f, -1f));
                else if (xIns.xEvent.afAlterableValues[1] == 4f)
                    this.FireRocket(new Vector2(394f, 151f), new Vector2(0.1f, -0.9f));
                else if (xIns.xEvent.afAlterableValues[1] == 5f)
                    this.FireRocket(new Vector2(410f, 132f), new Vector2(0.35f, -0.7f));
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1f)
            {
                // Reveals the owner sprite together with the vents and stomach, all hidden in
                // OnCreation.
                xVentilLeft.xRenderComponent.fAlpha = 1f;
                xVentilRight.xRenderComponent.fAlpha = 1f;
                xStomach.xRenderComponent.fAlpha = 1f;
                xOwner.xRenderComponent.fAlpha = 1f;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10f)
            {
                // All seven stones start from (320, 305), so each flies outward through its own
                // placement point.
                Program.game.xCamera.SetShake(60);
                this.CreateSmashStone(new Vector2(320f, 305f), new Vector2(279f, 302f));
                this.CreateSmashStone(new Vector2(320f, 305f), new Vector2(287f, 322f));
                this.CreateSmashStone(new Vector2(320f, 305f), new Vector2(324f, 325f));
                this.CreateSmashStone(new Vector2(320f, 305f), new Vector2(352f, 322f));
                this.CreateSmashStone(new Vector2(320f, 305f), new Vector2(363f, 308f));
                this.CreateSmashStone(new Vector2(320f, 305f), new Vector2(296f, 325f));
                this.CreateSmashStone(new Vector2(320f, 305f), new Vector2(344f, 320f));
                if (CAS.GameMode == StateMaster.GameModes.Story)
                {
                    Program.game.xEntityMaster.dbyxBagmen[0].OnInstruction(201, new float[0]);
                }
                // The amulet gets a lifetime of ten million ticks, long enough to outlast the
                // fight.
                xEndAmulet = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(295f, 360f), SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_BossAmuletBounce, new Vector2(0.2f, 0.05f), 10000000));
            }
        }

        /// <summary>
        /// Restores the right hand to full HP with a fresh HP bar and makes the head untargetable
        /// again. Only the right hand is revived here: it owns the stats both hands share, and its
        /// death marked it defeated, which would keep the next round's blows off it.
        /// </summary>
        public void ReviveHands()
        {
            xOwner.xBaseStats.bUntargetable = true;
            xRightHand.xOwner.xBaseStats.iHP = xRightHand.xOwner.xBaseStats.iMaxHP;
            xRightHand.xOwner.bDefeated = false;
            Program.game.xRenderMaster.UnregisterRenderComponenent((xRightHand.xOwner as Boss).xHPRenderComponent);
            (xRightHand.xOwner as Boss).xHPRenderComponent = new MiniBossHPRenderComponent(xRightHand.xOwner, Program.game.xLevelMaster.contRegionContent, 211);
            (xRightHand.xOwner as Boss).EnterBattle();
        }

        /// <summary>
        /// Brings the next missile salvo forward by 30 ticks per level, unless a salvo is already
        /// running or the cooldown is at or below 120 + 30 × level. With level 2 and cooldown 250,
        /// 250 &gt; 180 gives 190; with cooldown 170 nothing changes. The result therefore always
        /// stays above 120.
        /// </summary>
        public void HandIsPissed(int iHowPissed)
        {
            if (this.iMissileCycle > 0)
                return;
            if (this.iFireMissileCooldown > 120 + (iHowPissed * 30))
                this.iFireMissileCooldown -= (iHowPissed * 30);
        }
        #region First Vulnerable Time
        /// <summary>
        /// Makes the head targetable, stops head tracking and plays head animation 14. A
        /// bullet-hell symbol that still exists and is not being destroyed is switched to animation
        /// 2.
        /// </summary>
        public void PrepareForSmash()
        {
            xOwner.xBaseStats.bUntargetable = false;
            this.bTurnHead = false;
            xOwner.xRenderComponent.SwitchAnimation(14, Animation.CancelOptions.IgnoreIfPlaying);
            if (this.xBulletHellSymbol != null && !this.xBulletHellSymbol.bToBeDestroyed)
                this.xBulletHellSymbol.xRenderComponent.AsAnimated().SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
        }
        /// <summary>
        /// Entry into the vulnerable window. With HP left it records the HP fraction, plays head
        /// animation 15, enables combat collisions, removes ultimate guard and shows a fresh boss
        /// HP bar. At 0 HP it plays animation 4 and switches to PreparingForOverheat, leaving
        /// iOverHeatPhase unchanged.
        /// </summary>
        public void BashDown()
        {
            if (xOwner.xBaseStats.iHP > 0)
            {
                // For example, 700 of 1000 HP records 0.7, which the SmashDown early-exit check
                // later compares with the current fraction.
                fHPPercentageAtStartOfElictricity = ((float)xOwner.xBaseStats.iHP / xOwner.xBaseStats.iMaxHP);

                xOwner.xRenderComponent.SwitchAnimation(15, Animation.CancelOptions.IgnoreIfPlaying);

                xOwner.xBaseStats.bUntargetable = false;
                // The combat group enabled here is switched off again at lightning tick 224.
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                xOwner.xBaseStats.bUltimateGuard = false;

                Program.game.xRenderMaster.UnregisterRenderComponenent((xOwner as Boss).xHPRenderComponent);
                (xOwner as Boss).xHPRenderComponent = new MiniBossHPRenderComponent(xOwner, Program.game.xLevelMaster.contRegionContent, 211);
                (xOwner as Boss).EnterBattle();
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                this.enCurrentAction = GundamAction.PreparingForOverheat;
                this.iCounter = 0;
            }
        }

        /// <summary>
        /// Sets a game-over tip if the head still has full HP. It requests the smash
        /// (WantSmashDown) only when the head is Chillin and the laser is idle, and cuts any
        /// pending salvo larger than 6 down to 6 rockets.
        /// </summary>
        public void KillingBlowOnHands()
        {
            if (xOwner.xBaseStats.iHP == xOwner.xBaseStats.iMaxHP)
            {
                Program.game.xStateMaster.xGameOverControl.SetPreferredTips("GameOverHintBGund4m05");
            }
            if (this.enCurrentAction == GundamAction.Chillin && this.iLaserPhaser == 0)
            {
                this.enCurrentAction = GundamAction.WantSmashDown;
            }
            if (this.iMissilesToFire > 6)
                this.iMissilesToFire = 6;
        }
        #endregion
        #region UPDATE SERVER
        /// <summary>
        /// Bullet-hell sub-state: the phase number and its own counter, separate from iCounter.
        /// Phase 1 charges up, then the sequence is 2 → 3 with HP left, or 20 → 21 → 22 with HP
        /// left and DifficultySetting above 0. At 0 HP it is 10 → 11 → 13, or 30 → 31 → 32 with the
        /// higher setting. Phase 100 ends a bullet hell with HP left and 101 ends one at 0 HP.
        /// </summary>
        private int iBulletHellPhase = 0;
        private int iBulletHellCounter = 0;

        /// <summary>
        /// Bullet hells started so far. While it is 0, SmashDown may exit early and the end of the
        /// lightning may start the first bullet hell.
        /// </summary>
        private int iBulletHellsPassed = 0;

        /// <summary>
        /// Shared per-tick logic. Steps run in this order: one-time setup, launcher cooldown tick,
        /// movement, counters, head turn, overheat sub-sequence, then at most one action branch.
        /// Server-only decisions are guarded by NetworkRole, so clients calling this from
        /// OnClientUpdate only play visuals and follow instructions.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bActive) return;
            if (xOwner.bToBeDestroyed) return;
            Random rRand = Program.GetTheGame().randomInLogic;
            if (!bInited)
            {
                bInited = true;
                iNextHardUpdate = 0;
                // Head tracking and the homing volleys aim at the local player found at this
                // moment. The client spawn point is then fixed at (320, 375).
                xPlayerLockedOnto = Program.game.xLocalPlayer.xEntity;
                Program.game.xLevelMaster.xCurrentLevel.v2ClientSpawnPosOverride = new Vector2(320f, 375f);
            }

            // Cooldowns are never clamped, so they keep falling while a launcher sits idle;
            // FireMissile only tests for 0 or less.
            for (int i = 0; i < 6; i++)
            {
                this.liRocketCooldowns[i]--;
            }

            #region move
            if (this.v2RandMoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
            #endregion

            // iCounter grows before any timed check, so the first tick after a reset sees 1, never
            // 0.
            iCounter++;
            iNextHardUpdate--;
            #region Turn Head
            // The X part of the normalized direction to the player picks the target position. For
            // example, X = −0.4 gives target 1; from position 3 the head steps to 2 on this tick
            // and to 1 five ticks later.
            if (this.bTurnHead && (iCounter % 5 == 0) && xPlayerLockedOnto != null)
            {
                Vector2 v2Dir = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                if (v2Dir.X < -0.5f)
                    iTargetHeadPos = 0;
                else if (v2Dir.X < -0.3f)
                    iTargetHeadPos = 1;
                else if (v2Dir.X < -0.15f)
                    iTargetHeadPos = 2;
                else if (v2Dir.X < 0.15f)
                    iTargetHeadPos = 3;
                else if (v2Dir.X < 0.3f)
                    iTargetHeadPos = 4;
                else if (v2Dir.X < 0.5f)
                    iTargetHeadPos = 5;
                else
                    iTargetHeadPos = 6;
                if (iTargetHeadPos < iCurrentHeadPos)
                    iCurrentHeadPos--;
                else if (iTargetHeadPos > iCurrentHeadPos)
                    iCurrentHeadPos++;
                xOwner.xRenderComponent.SwitchAnimation((ushort)(100 + iCurrentHeadPos), Animation.CancelOptions.IgnoreIfPlaying);
            }
            #endregion
            #region HE AM

            if (iOverHeatPhase > 0)
            {
                if (iOverHeatPhase == 1)
                {
                    // iLess moves the flicker schedule 20 ticks later. The body switches to
                    // animation 9 at ticks 25, 50, 70, 85, 91, 97, 102, 106 and 109, and back to 0
                    // two to five ticks after each of the first eight, so the flashes come closer
                    // together toward the end.
                    int iLess = 20;
                    if (iCounter == 5 + iLess || iCounter == 30 + iLess || iCounter == 50 + iLess || iCounter == 65 + iLess || iCounter == 71 + iLess || iCounter == 77 + iLess || iCounter == 82 + iLess || iCounter == 86 + iLess || iCounter == 89 + iLess)
                        xBody.xRenderComponent.AsAnimated().SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);

                    if (iCounter == 8 + iLess || iCounter == 34 + iLess || iCounter == 55 + iLess || iCounter == 68 + iLess || iCounter == 74 + iLess || iCounter == 80 + iLess || iCounter == 84 + iLess || iCounter == 88 + iLess)
                        xBody.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);

                    // The head plays animation 10 from tick 20, at 1.5× speed during ticks 40 to
                    // 49 and again from tick 90.
                    if (iCounter == 20)
                        xOwner.xRenderComponent.SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);

                    if (iCounter == 40)
                        xOwner.xRenderComponent.fAnimationTimeWarp = 1.5f;

                    if (iCounter == 50)
                        xOwner.xRenderComponent.fAnimationTimeWarp = 1f;

                    if (iCounter == 90)
                        xOwner.xRenderComponent.fAnimationTimeWarp = 1.5f;

                    // At tick 110 the head plays animation 11, the right screen shows 8, the
                    // countdown becomes visible, and phase 2 starts with iCounter at 0.
                    if (iCounter == 110)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying);
                        iOverHeatPhase = 2;
                        iCounter = 0;
                        xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(8, Animation.CancelOptions.IgnoreIfPlaying);

                        Program.game.xRenderMaster.RegisterAboveSorted(xScreenCountDown);
                    }
                }
                else if (iOverHeatPhase == 2)
                {
                    // The countdown falls by one per tick through phases 2 and 3, so its 1600
                    // lasts 1600 ticks from the start of phase 2.
                    xScreenCountDown.iCountDown--;
                    if (iCounter == 10)
                    {
                        // Only the server starts the final bullet hell; clients get it through
                        // instruction 6 but move to phase 3 on their own.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            this.enCurrentAction = GundamAction.BULLETSSSSS;
                            ChangeBulletHellPhase(1, 0);
                        }
                        iOverHeatPhase = 3;
                        iCounter = 0;
                    }
                }
                else if (iOverHeatPhase == 3)
                {
                    xScreenCountDown.iCountDown--;
                    if (iCounter > 0)
                    {
                        // Smoke darkens and thickens over time. The colour blends from DarkGray
                        // toward DarkSlateGray by iCounter / 2000, capped at 0.75 from tick 1500.
                        // The emit interval shrinks from 16 by one every 180 ticks, down to 3 from
                        // tick 2340. At tick 900, for example, the blend is 0.45 and the interval
                        // 11.
                        float fSpeedMod = (float)(iCounter / 2000f);
                        if (fSpeedMod > 0.75f)
                            fSpeedMod = 0.75f;
                        cOverheatSmoke = Color.Lerp(Color.DarkGray, Color.DarkSlateGray, fSpeedMod);
                        int iDelay = 16 - (iCounter / 180);
                        if (iDelay <= 3)
                            iDelay = 3;

                        float fRand = ((float)CAS.RandomInVisual.NextDouble() * 0.5f + 0.5f);

                        float fSpeedNeg = 0.3f;

                        // The left chest vent emits when the counter is 0 modulo the interval or 2
                        // modulo twice the interval; the right vent uses 1 and 4.
                        if (iCounter % iDelay == 0)
                        {
                            float fPos = (float)CAS.RandomInVisual.NextDouble();
                            _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(284f, 154f), new Vector2(284f, 170f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-1.5f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                            xEff2.xRenderComponent.fVirtualHeight += 60f;
                            xEff2.xRenderComponent.cColor = cOverheatSmoke;
                        }
                        if (iCounter % (iDelay * 2) == 2)
                        {
                            float fPos = (float)CAS.RandomInVisual.NextDouble();
                            _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(284f, 154f), new Vector2(284f, 170f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-2.1f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                            xEff2.xRenderComponent.fVirtualHeight += 60f;
                            xEff2.xRenderComponent.cColor = cOverheatSmoke;
                        }

                        if (iCounter % iDelay == 1)
                        {
                            float fPos = (float)CAS.RandomInVisual.NextDouble();
                            _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(353f, 151f), new Vector2(353f, 170f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(1.5f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                            xEff2.xRenderComponent.fVirtualHeight += 60f;
                            xEff2.xRenderComponent.cColor = cOverheatSmoke;
                        }
                        if (iCounter % (iDelay * 2) == 4)
                        {
                            float fPos = (float)CAS.RandomInVisual.NextDouble();
                            _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(353f, 151f), new Vector2(353f, 170f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(2.1f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                            xEff2.xRenderComponent.fVirtualHeight += 60f;
                            xEff2.xRenderComponent.cColor = cOverheatSmoke;
                        }

                        // After tick 800 a second pair of emitters at y 242 joins in. Their
                        // interval starts at 8 and shrinks by one every 120 ticks, down to 3 from
                        // tick 1400.
                        if (iCounter > 800)
                        {
                            iDelay = 8 - ((iCounter - 800) / 120);
                            if (iDelay <= 3)
                                iDelay = 3;
                            if (iCounter % iDelay == 0)
                            {
                                float fPos = (float)CAS.RandomInVisual.NextDouble();
                                _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(290f, 242f), new Vector2(262f, 242f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-1.5f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                                xEff2.xRenderComponent.fVirtualHeight += 60f;
                                xEff2.xRenderComponent.cColor = cOverheatSmoke;
                            }
                            if (iCounter % (iDelay * 2) == 2)
                            {
                                float fPos = (float)CAS.RandomInVisual.NextDouble();
                                _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(290f, 242f), new Vector2(262f, 242f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-2.1f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                                xEff2.xRenderComponent.fVirtualHeight += 60f;
                                xEff2.xRenderComponent.cColor = cOverheatSmoke;
                            }
                            if (iCounter % iDelay == 1)
                            {
                                float fPos = (float)CAS.RandomInVisual.NextDouble();
                                _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(345f, 242f), new Vector2(375f, 242f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(1.5f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                                xEff2.xRenderComponent.fVirtualHeight += 60f;
                                xEff2.xRenderComponent.cColor = cOverheatSmoke;
                            }
                            if (iCounter % (iDelay * 2) == 4)
                            {
                                float fPos = (float)CAS.RandomInVisual.NextDouble();
                                _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(345f, 242f), new Vector2(375f, 242f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(2.1f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                                xEff2.xRenderComponent.fVirtualHeight += 60f;
                                xEff2.xRenderComponent.cColor = cOverheatSmoke;
                            }
                        }
                    }
                }
                else if (iOverHeatPhase == 4)
                {
                    #region phase 1
                    // For ticks 1 to 179 of phase 4, all four emitters smoke in DarkSlateGray. The
                    // chest vents emit every 2 and 4 ticks from tick 31; the pair at y 242 emits
                    // every 4 and 8 ticks from the start.
                    if (iCounter > 0 && iCounter < 180)
                    {
                        cOverheatSmoke = Color.DarkSlateGray;
                        float fRand = ((float)CAS.RandomInVisual.NextDouble() * 0.5f + 0.5f);

                        float fSpeedNeg = 0.3f;

                        if (iCounter > 30)
                        {
                            if (iCounter % 2 == 0)
                            {
                                float fPos = (float)CAS.RandomInVisual.NextDouble();
                                _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(292f, 168f), new Vector2(289f, 188f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-1.5f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                                xEff2.xRenderComponent.fVirtualHeight += 60f;
                                xEff2.xRenderComponent.cColor = cOverheatSmoke;
                            }
                            if (iCounter % 4 == 0)
                            {
                                float fPos = (float)CAS.RandomInVisual.NextDouble();
                                _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(292f, 168f), new Vector2(289f, 188f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-2.1f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                                xEff2.xRenderComponent.fVirtualHeight += 60f;
                                xEff2.xRenderComponent.cColor = cOverheatSmoke;
                            }

                            if (iCounter % 2 == 1)
                            {
                                float fPos = (float)CAS.RandomInVisual.NextDouble();
                                _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(361f, 183f), new Vector2(358f, 197f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(1.5f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                                xEff2.xRenderComponent.fVirtualHeight += 60f;
                                xEff2.xRenderComponent.cColor = cOverheatSmoke;
                            }
                            if (iCounter % 4 == 3)
                            {
                                float fPos = (float)CAS.RandomInVisual.NextDouble();
                                _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(361f, 183f), new Vector2(358f, 197f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(2.1f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                                xEff2.xRenderComponent.fVirtualHeight += 60f;
                                xEff2.xRenderComponent.cColor = cOverheatSmoke;
                            }
                        }
                        if (iCounter % 4 == 0)
                        {
                            float fPos = (float)CAS.RandomInVisual.NextDouble();
                            _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(290f, 242f), new Vector2(262f, 242f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-1.5f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                            xEff2.xRenderComponent.fVirtualHeight += 60f;
                            xEff2.xRenderComponent.cColor = cOverheatSmoke;
                        }
                        if (iCounter % 8 == 2)
                        {
                            float fPos = (float)CAS.RandomInVisual.NextDouble();
                            _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(290f, 242f), new Vector2(262f, 242f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-2.1f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                            xEff2.xRenderComponent.fVirtualHeight += 60f;
                            xEff2.xRenderComponent.cColor = cOverheatSmoke;
                        }

                        if (iCounter % 4 == 1)
                        {
                            float fPos = (float)CAS.RandomInVisual.NextDouble();
                            _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(345f, 242f), new Vector2(375f, 242f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(1.5f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                            xEff2.xRenderComponent.fVirtualHeight += 60f;
                            xEff2.xRenderComponent.cColor = cOverheatSmoke;
                        }
                        if (iCounter % 8 == 4)
                        {
                            float fPos = (float)CAS.RandomInVisual.NextDouble();
                            _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(345f, 242f), new Vector2(375f, 242f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(2.1f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                            xEff2.xRenderComponent.fVirtualHeight += 60f;
                            xEff2.xRenderComponent.cColor = cOverheatSmoke;
                        }
                    }

                    // At tick 20, unless the game-over screen is showing, the server lets the
                    // owner keep updating during cutscenes and fires trigger event 38.
                    if (iCounter == 20 && Program.game.xStateMaster.enPlayingState != StateMaster.GameplayStates.GameOverScreen)
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            xOwner.bUpdateInCutscene = true;
                            Program.game._Trigger_HandleTriggerEvent((FlagCodex.FlagID)((ushort)38));
                        }
                    }
                    // At tick 100 the hands play animations 31 and 30.
                    if (iCounter == 100)
                    {
                        xLeftHand.xOwner.xRenderComponent.SwitchAnimation(31, Animation.CancelOptions.IgnoreIfPlaying);
                        xRightHand.xOwner.xRenderComponent.SwitchAnimation(30, Animation.CancelOptions.IgnoreIfPlaying);
                    }

                    // While the game-over screen shows, the counter is held at 178, so the death
                    // animations of tick 180 wait.
                    if (iCounter == 179 && Program.game.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen)
                        iCounter = 178;

                    // At tick 180 the head, body and all three screens switch to their final
                    // animations and the countdown stops being drawn.
                    if (iCounter == 180)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(17, Animation.CancelOptions.IgnoreIfPlaying);
                        xBody.xRenderComponent.AsAnimated().SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying);
                        xLeftScreen.xRenderComponent.AsAnimated().SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);
                        xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);
                        xMidScreen.xRenderComponent.AsAnimated().SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);
                        Program.game.xRenderMaster.UnregisterRenderComponenent(xScreenCountDown);
                    }
                    #endregion
                }
            }
            #endregion

            // Vulnerable window after the smash. The screens switch on its first tick, smoke rises
            // from the two chest vents on staggered ticks, and the server ends the window at tick
            // 300 or earlier.
            if (enCurrentAction == GundamAction.SmashDown)
            {


                float fRand = ((float)CAS.RandomInVisual.NextDouble() * 0.5f + 0.5f);

                float fSpeedNeg = 0.3f;
                if (iCounter == 1)
                {
                    xLeftScreen.xRenderComponent.AsAnimated().SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    xMidScreen.xRenderComponent.AsAnimated().SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
}
                // The left vent emits every 6 and every 10 ticks; the right vent uses residues 4
                // of 6 and 3 of 10, so the two sides stay offset.
                if (iCounter % 6 == 0)
                {
                    float fPos = (float)CAS.RandomInVisual.NextDouble();
                    _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(292f, 168f), new Vector2(289f, 188f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-1.5f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                    xEff2.xRenderComponent.fVirtualHeight += 60f;
                }
                if (iCounter % 10 == 0)
                {
                    float fPos = (float)CAS.RandomInVisual.NextDouble();
                    _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(292f, 168f), new Vector2(289f, 188f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-2.1f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                    xEff2.xRenderComponent.fVirtualHeight += 60f;
                }

                if (iCounter % 6 == 4)
                {
                    float fPos = (float)CAS.RandomInVisual.NextDouble();
                    _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(361f, 183f), new Vector2(358f, 197f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(1.5f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                    xEff2.xRenderComponent.fVirtualHeight += 60f;
                }
                if (iCounter % 10 == 3)
                {
                    float fPos = (float)CAS.RandomInVisual.NextDouble();
                    _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(361f, 183f), new Vector2(358f, 197f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(2.1f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                    xEff2.xRenderComponent.fVirtualHeight += 60f;
                }


                // The early exit applies only before the first bullet hell. The head must have
                // started above half HP, be at or below half now, and have lost more than 0.4 of
                // max since BashDown. Starting at 0.95 and now at 0.5 gives a drop of 0.45, which
                // ends the window; 0.8 to 0.45 drops only 0.35 and does not.
                if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    if (iCounter == 300 || (iBulletHellsPassed == 0 && fHPPercentageAtStartOfElictricity > 0.5f && ((float)xOwner.xBaseStats.iHP / xOwner.xBaseStats.iMaxHP) <= 0.5f && MathHelper.Distance(fHPPercentageAtStartOfElictricity, ((float)xOwner.xBaseStats.iHP / xOwner.xBaseStats.iMaxHP)) > 0.4f))
                {
                    xRightHand.StartEndOfSmash();
                    xLeftHand.StartEndOfSmash();
                    this.enCurrentAction = GundamAction.EndOfSmashLightningTime;
                    this.iCounter = 0;
                    // Instruction 5 starts the same lightning sequence on clients.
                    SendClientInstruction(5, new float[] { });
                }

            }
            else if (enCurrentAction == GundamAction.EndOfSmashLightningTime)
            {
                // Lightning sequence timed on iCounter: smoke for 190 ticks, body animations at
                // 30, 80, 120 and 150, phase plates disabled at 80, the head closed off at 200,
                // the strike at 224, and the hands returned at 336.
                if (iCounter < 190)
                {

                    float fRand = ((float)CAS.RandomInVisual.NextDouble() * 0.5f + 0.5f);

                    float fSpeedNeg = 0.3f;
                    if (iCounter % 8 == 0)
                    {
                        float fPos = (float)CAS.RandomInVisual.NextDouble();
                        _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(292f, 168f), new Vector2(289f, 188f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-1.5f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                        xEff2.xRenderComponent.fVirtualHeight += 60f;
                    }
                    if (iCounter % 16 == 0)
                    {
                        float fPos = (float)CAS.RandomInVisual.NextDouble();
                        _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(292f, 168f), new Vector2(289f, 188f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(-2.1f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                        xEff2.xRenderComponent.fVirtualHeight += 60f;
                    }

                    if (iCounter % 8 == 4)
                    {
                        float fPos = (float)CAS.RandomInVisual.NextDouble();
                        _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(361f, 183f), new Vector2(358f, 197f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(1.5f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                        xEff2.xRenderComponent.fVirtualHeight += 60f;
                    }
                    if (iCounter % 16 == 3)
                    {
                        float fPos = (float)CAS.RandomInVisual.NextDouble();
                        _Effect_MovingAnimated xEff2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Vector2.Lerp(new Vector2(361f, 183f), new Vector2(358f, 197f), fPos), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSplitSmokeWhite, new Vector2(2.1f * fRand, -1.4f) * fSpeedNeg, 50, 20, new Vector2(0.98f, 1f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                        xEff2.xRenderComponent.fVirtualHeight += 60f;
                    }
                }
                if (iCounter == 30)
                {
                    xBody.xRenderComponent.AsAnimated().SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (iCounter == 80)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_ElectricityStartup");
                    xBody.xRenderComponent.AsAnimated().SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    xLeftHand.DisablePhasePlate();
                    xRightHand.DisablePhasePlate();
                }
                if (iCounter == 120)
                    xBody.xRenderComponent.AsAnimated().SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                if (iCounter == 150)
                    xBody.xRenderComponent.AsAnimated().SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
                // Head animation 21 starts six ticks before the strike sound.
                if (iCounter == 194)
                    xOwner.xRenderComponent.SwitchAnimation(21, Animation.CancelOptions.IgnoreIfPlaying);
                if (iCounter == 200)
                {
                    // The head becomes untargetable and guarded again for the rest of the
                    // sequence.
                    xOwner.xBaseStats.bUntargetable = true;
                    xOwner.xBaseStats.bUltimateGuard = true;
                    Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_ElectricityAttack");

                    // At the strike, the server kills any summoned plant standing in either of two
                    // rectangles beside the head.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        foreach (ISpellInstance xLogicInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                        {
                            if (xLogicInstance.enType == SoG.SpellCodex.SpellTypes._Magic_Earth_SummonPlant)
                            {
                                Rectangle recLeftSideOfHorizontalRestrictPlacement = new Rectangle(205, 158, 106, 65);
                                if (recLeftSideOfHorizontalRestrictPlacement.Contains(Utility.Vector2ToPoint(xLogicInstance.xTransform.v2Pos)))
                                {
                                    (xLogicInstance as _Spells_PlantInstance).Kill();
                                }
                                Rectangle recRightSideOfHorizontalRestrictPlacement = new Rectangle(336, 159, 106, 65);
                                if (recRightSideOfHorizontalRestrictPlacement.Contains(Utility.Vector2ToPoint(xLogicInstance.xTransform.v2Pos)))
                                {
                                    (xLogicInstance as _Spells_PlantInstance).Kill();
                                }
                            }
                        }
                }
                // The strike: screens switch to 5, the head plays 16, combat collisions opened by
                // BashDown are closed, both hands lift, and the boss HP bar is forced shut.
                if (iCounter == 224)
                {
                    xLeftScreen.xRenderComponent.AsAnimated().SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
                    xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
                    xMidScreen.xRenderComponent.AsAnimated().SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
                    xOwner.xRenderComponent.SwitchAnimation(16, Animation.CancelOptions.IgnoreIfPlaying);
                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);

                    this.xRightHand.LiftHand();
                    this.xLeftHand.LiftHand();

                    ((xOwner as Boss).xHPRenderComponent as MiniBossHPRenderComponent).bForceClose = true;

                    // Any player standing in either strike rectangle takes 20 + 5 × the difficulty
                    // modifier damage (server only; a modifier of 2 gives 30). The player is given
                    // that side's jump-down with progress 7, animation 75 and the electro hit
                    // effect. These rectangles are slightly smaller than the ones used for plants.
                    List<WorldActor> lxWas = Program.game._Enemy_GetTargetList(this, true);
                    foreach (WorldActor xWa in lxWas)
                    {
                        Rectangle recLeftSideOfHorizontalRestrictPlacement = new Rectangle(215, 167, 67, 56);
                        if (recLeftSideOfHorizontalRestrictPlacement.Contains(Utility.Vector2ToPoint(xWa.xTransform.v2Pos)) && xWa.enEntityType == IEntity.EntityType.Player)
                        {
                            lxActorsToDamage.Add(xWa);
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                Program.GetTheGame()._Player_TakeDamage((xWa as PlayerEntity).Owner, 20 + Program.game._Enemy_GetDifficultyModifier() * 5);//Dmg
                            }
                            (xWa as PlayerEntity).xJumpDown = xLeftJumpDown;
                            (xWa as PlayerEntity).iJumpOrClimbProgress = 7;
                            (xWa as PlayerEntity).xRenderComponent.SwitchAnimation(75, Animation.CancelOptions.IgnoreIfPlaying);
                            (xWa as PlayerEntity).enHitEffectType = Enemy.HitEffectType.Electro;
                            

                            Program.game.xStateMaster.xGameOverControl.SetPreferredTips("GameOverHintBGund4m06");
                        }
                        Rectangle recRightSideOfHorizontalRestrictPlacement = new Rectangle(350, 163, 81, 56);
                        if (recRightSideOfHorizontalRestrictPlacement.Contains(Utility.Vector2ToPoint(xWa.xTransform.v2Pos)) && xWa.enEntityType == IEntity.EntityType.Player)
                        {
                            lxActorsToDamage.Add(xWa);
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                Program.GetTheGame()._Player_TakeDamage((xWa as PlayerEntity).Owner, 20 + Program.game._Enemy_GetDifficultyModifier() * 5);//Dmg
                            }
                            (xWa as PlayerEntity).xJumpDown = xRightJumpDown;
                            (xWa as PlayerEntity).iJumpOrClimbProgress = 7;
                            (xWa as PlayerEntity).xRenderComponent.SwitchAnimation(75, Animation.CancelOptions.IgnoreIfPlaying);
                            (xWa as PlayerEntity).enHitEffectType = Enemy.HitEffectType.Electro;


                            Program.game.xStateMaster.xGameOverControl.SetPreferredTips("GameOverHintBGund4m06");
                        }
                    }
                    if (lxActorsToDamage.Count == 0)
                    {
                        Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
                    }
                }
                if (iCounter == 276)
                {
                    lxActorsToDamage.Clear();
                }
                // The hands end the smash. With HP left, ReviveHands restores the right hand and
                // makes the head untargetable.
                if (iCounter == 336)
                {
                    xBody.xRenderComponent.AsAnimated().SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
                    this.xLeftHand.EndSmash();
                    this.xRightHand.EndSmash();
                    if (xOwner.xBaseStats.iHP > 0)
                        this.ReviveHands();
                }
                // Head animation 6 plays only if the head survived.
                if (iCounter == 342 && xOwner.xBaseStats.iHP > 0)
                {
                    xOwner.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
                }

                // After tick 342 the server waits for the body to return to animation 0, then
                // chooses overheat at 0 HP, the first bullet hell when HP is under 60% of max and
                // none has run yet, and Chillin otherwise. Clients follow through instructions 7,
                // 6 and 8.
                if (iCounter > 342)
                    if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        if (xBody.xRenderComponent.AsAnimated().iActiveAnimation == 0)
                        {
                            if (xOwner.xBaseStats.iHP <= 0)
                            {
                                this.enCurrentAction = GundamAction.PreparingForOverheat;
                                iCounter = 0;
                                iOverHeatPhase = 1;
                                SendClientInstruction(7, new float[] { });
                            }
                            else
                            {
                                // The 60% line is a float comparison: with 1000 max HP, 599
                                // qualifies and 600 does not.
                                if (xOwner.xBaseStats.iHP < (xOwner.xBaseStats.iMaxHP * 0.6f) && iBulletHellsPassed == 0)
                                {
                                    this.GoBulletHell(0);
                                    iBulletHellsPassed++;
                                }
                                else
                                {
                                    this.enCurrentAction = GundamAction.Chillin;
                                    iCounter = 0;
                                    SendClientInstruction(8, new float[] { });
                                }
                            }
                        }
            }
            else if (enCurrentAction == GundamAction.BULLETSSSSS)
            {
                iBulletHellCounter++;

                if (iBulletHellPhase == 1)
                {
                    // The server adds the mark "InBullet" to its temporary connect guards while
                    // phase 1 runs; phase 100 and the transition of phase 101 remove it.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("InBullet");
                    }
                    // Tick 40 plays the startup cue and head animation 7 with HP left, or 12 at 0
                    // HP.
                    if (iBulletHellCounter == 40)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_BulletHellStartup");
                        if(xOwner.xBaseStats.iHP>0)
                            xOwner.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
                        else
                            xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                    }


                    // From tick 100 to 210, every 6 ticks, (counter − 100) / 20 charge balls spawn
                    // (none at first, up to 5 near the end). Each starts 20 units out from the
                    // core and moves inward. Their scale grows to 0.7 by tick 160. Balls are green
                    // with HP left.
                    if (iBulletHellCounter >= 100 && iBulletHellCounter <= 210)
                    {
                        float fScale = (((iBulletHellCounter - 100) / 60f) * 0.7f);
                        if (fScale > 0.7f)
                            fScale = 0.7f;
                        if (iBulletHellCounter % 6 == 0)
                        {
                            for (int i = 0; i < (iBulletHellCounter - 100) / 20; i++)
                            {
                                Vector2 v2Dir = Utility.RandomizeVector2Direction(Program.game.randomInVisual);
                                SortedAnimated.SortedAnimatedEffects efName = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamBulletHell_ChargeBallGreen;
                                if (xOwner.xBaseStats.iHP <= 0)
                                {
                                    efName = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamBulletHell_ChargeBall;
                                }

                                _Effect_MovingAnimated xChargeBulletEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(318f, 188f) - v2Dir * 20f, efName, v2Dir * 0.5f, 40, 6, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                                xChargeBulletEffect.fScaleMod = 0.975f;
                                xChargeBulletEffect.xRenderComponent.fScale = fScale;
                            }
                        }
                    }
                    // Tick 250 starts the loop sound, spawns three effects at the core of which
                    // the field keeps only the last, shakes the camera and sets the game-over tip
                    // for this HP state. It then picks the pattern phase.
                    if (iBulletHellCounter == 250)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_BulletHellUnderlyingphase_Start");
                        this.xBulletHellBaseSoundWrapper = Program.game.xSoundSystem.PlayCue("Gund4m_BulletHellUnderlyingphase_Mid", xOwner, true);

                        this.xBulletHellSymbol = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(319f, 188f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanPurpleShotExplodeB, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                        this.xBulletHellSymbol = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(319f, 188f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanPurpleShotExplodeC, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                        this.xBulletHellSymbol = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(319f, 188f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamBulletHell_FarmahmeraIcon, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                        this.xBulletHellSymbol.xRenderComponent.fVirtualHeight = +10f;
                        Program.game.xCamera.SetShake(40);

                        if (xOwner.xBaseStats.iHP > 0)
                        {
                            Program.game.xStateMaster.xGameOverControl.SetPreferredTips("GameOverHintBGund4m03");
                            // Starting at −5 gives five ticks before the counter reaches 0, where
                            // the first volleys that test for multiples of 100 or 120 fire.
                            iBulletHellCounter = -5;
                            iBulletHellPhase = 2;

                            if (CAS.DifficultySetting > 0)
                                iBulletHellPhase = 20;
                        }
                        else
                        {

                            Program.game.xStateMaster.xGameOverControl.SetPreferredTips("GameOverHintBGund4m04");

                            iBulletHellCounter = -5;
                            iBulletHellPhase = 10;

                            if (CAS.DifficultySetting > 0)
                                iBulletHellPhase = 30;
                        }
                    }
                }
                else if (iBulletHellPhase == 2)
                {
                    // Camera shakes taper off over the first 65 ticks.
                    if (iBulletHellCounter == 10)
                        Program.game.xCamera.SetShake(30);
                    if (iBulletHellCounter == 25)
                        Program.game.xCamera.SetShake(30);
                    if (iBulletHellCounter == 40)
                        Program.game.xCamera.SetShake(20);
                    if (iBulletHellCounter == 55)
                        Program.game.xCamera.SetShake(10);
                    if (iBulletHellCounter == 65)
                        Program.game.xCamera.SetShake(10);
                    // Every 100 ticks a fan of 9 orbit bullets (i from 16 to 32 in steps of 2)
                    // leaves at angles from 0 to π after the −π shift. Fans alternate spin: +1
                    // when the counter modulo 200 is below 100, −1 otherwise.
                    if (iBulletHellCounter % 100 == 0)
                    {
                        for (int i = 16; i <= 32; i += 2)
                        {
                            float fRot = ((i / 32f) * MathHelper.TwoPi);
                            this.FireOrbitBullet(iBulletHellCounter % 200 < 100 ? 1 : -1, -MathHelper.Pi + fRot, 0.0025f, 1f);
                            xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }


                    // Phase 3 starts at counter 100, so it lasts 300 ticks until 400 and its first
                    // mega bullet (every 120) comes at 120.
                    if (iBulletHellCounter >= 300)
                    {
                        this.ChangeBulletHellPhase(3, 100);
                    }
                }
                else if (iBulletHellPhase == 3)
                {
                    if (iBulletHellCounter % 120 == 0)
                    {
                        // A straight-down mega bullet every 120 ticks, on top of the orbit fans
                        // every 100.
                        FireMegaBullet(Vector2.UnitY, 2f, 0.97f, 120);
                        xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iBulletHellCounter % 100 == 0)
                    {
                        for (int i = 16; i <= 32; i += 2)
                        {
                            float fRot = ((i / 32f) * MathHelper.TwoPi);
                            this.FireOrbitBullet(iBulletHellCounter % 200 < 100 ? 1 : -1, -MathHelper.Pi + fRot, 0.0025f, 1f);
                            xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                    if (iBulletHellCounter >= 400)
                    {
                        // Phase 100 ends the bullet hell with HP left.
                        this.ChangeBulletHellPhase(100, 0);
                    }
                }
                else if (iBulletHellPhase == 10)
                {
                    if (iBulletHellCounter == 10)
                        Program.game.xCamera.SetShake(30);
                    if (iBulletHellCounter == 25)
                        Program.game.xCamera.SetShake(30);
                    if (iBulletHellCounter == 40)
                        Program.game.xCamera.SetShake(20);
                    if (iBulletHellCounter == 55)
                        Program.game.xCamera.SetShake(10);
                    if (iBulletHellCounter == 65)
                        Program.game.xCamera.SetShake(10);

                    // Two diagonal mega bullets every 120 ticks and a straight one every 150.
                    if (iBulletHellCounter % 120 == 0)
                    {
                        FireMegaBullet(new Vector2(-0.7f, 0.3f), 2f, 0.97f, 120);
                        xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iBulletHellCounter % 120 == 0)
                    {
                        FireMegaBullet(new Vector2(0.7f, 0.3f), 2f, 0.97f, 120);
                        xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iBulletHellCounter % 150 == 0)
                    {
                        FireMegaBullet(new Vector2(0f, 1f), 2f, 0.97f, 120);
                        xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                    }



                    // At ticks 240, 260 and 280 the launchers open in pairs, and a salvo of 4 +
                    // iAngerStage × 4 is armed as cycle 10 for the rocket phases that follow.
                    if (iBulletHellCounter == 240)
                    {
                        this.iMissilesToFire = 4 + this.iAngerStage * 4;
                        this.iMissileCycle = 10;
                        (xRightRocketA.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (xLeftRocketA.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else if (iBulletHellCounter == 260)
                    {
                        (xRightRocketC.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (xLeftRocketC.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else if (iBulletHellCounter == 280)
                    {
                        (xRightRocketB.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (xLeftRocketB.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }



                    if (iBulletHellCounter >= 300)
                    {
                        // Phase 11 starts at 0 and fires rockets directly through FireMissile.
                        this.ChangeBulletHellPhase(11, 0);
                    }
                }
                else if (iBulletHellPhase == 11)
                {
                    // One launch every 60 ticks with a 360-tick launcher cooldown. Six launchers
                    // at 60-tick spacing fill those 360 ticks exactly, so the first launcher is
                    // ready again when the seventh launch is due.
                    if (iBulletHellCounter % 60 == 0)
                    {
                        // FireMissile does not spawn the rocket itself; it switches the launcher
                        // to animation 3 and starts its cooldown.
                        FireMissile(60 * 6);
                    }
                    if (iBulletHellCounter % 120 == 0)
                    {
                        FireMegaBullet(new Vector2(0.7f, 0.3f), 2f, 0.97f, 120);
                        FireMegaBullet(new Vector2(-0.7f, 0.3f), 2f, 0.97f, 120);

                        xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iBulletHellCounter % 100 == 0)
                    {
                        for (int i = 16; i <= 32; i += 2)
                        {
                            float fRot = ((i / 32f) * MathHelper.TwoPi);
                            this.FireOrbitBullet(iBulletHellCounter % 200 < 100 ? 1 : -1, -MathHelper.Pi + fRot, 0.0025f, 1f);
                            xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                    // Phase 13 starts at counter 100 with the laser cooldown zeroed here and on
                    // clients (instruction 4), so the next UpdateLaser call starts charging.
                    if (iBulletHellCounter >= 300)
                    {
                        this.ChangeBulletHellPhase(13, 100);
                        this.iFireLaserCooldown = 0;
                        this.SendClientInstruction(4, new float[] { });
                    }
                }
                else if (iBulletHellPhase == 13)
                {
                    if (iBulletHellCounter % 60 == 0)
                    {
                        for (int i = 16; i <= 32; i += 2)
                        {
                            float fRot = ((i / 32f) * MathHelper.TwoPi);
                            // Orbit fans now every 60 ticks, alternating spin with every fan.
                            this.FireOrbitBullet(iBulletHellCounter % 120 < 60 ? 1 : -1, -MathHelper.Pi + fRot, 0.0025f, 1f);
                            xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }

                    if (iBulletHellCounter % 40 == 0)
                    {
                        // Rockets every 40 ticks with a 240-tick cooldown, again six launchers ×
                        // 40 ticks.
                        FireMissile(40 * 6);

                    }
                    // During a bullet hell the server's idle branch does not run, so the laser is
                    // stepped from here.
                    this.UpdateLaser();
                    // 540 ticks, from 100 to 640, cover the laser's 72 + 420 + 20 = 512 ticks.
                    if (iBulletHellCounter >= 640)
                    {
                        this.ChangeBulletHellPhase(101, 0);
                    }
                }
                else if (iBulletHellPhase == 20)
                {
                    if (iBulletHellCounter == 10)
                        Program.game.xCamera.SetShake(30);
                    if (iBulletHellCounter == 25)
                        Program.game.xCamera.SetShake(30);
                    if (iBulletHellCounter == 40)
                        Program.game.xCamera.SetShake(20);
                    if (iBulletHellCounter == 55)
                        Program.game.xCamera.SetShake(10);
                    if (iBulletHellCounter == 65)
                        Program.game.xCamera.SetShake(10);

                    // Same mega-bullet pattern as phase 10, without the launchers opening.
                    if (iBulletHellCounter % 120 == 0)
                    {
                        FireMegaBullet(new Vector2(-0.7f, 0.3f), 2f, 0.97f, 120);
                        xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iBulletHellCounter % 120 == 0)
                    {
                        FireMegaBullet(new Vector2(0.7f, 0.3f), 2f, 0.97f, 120);
                        xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iBulletHellCounter % 150 == 0)
                    {
                        FireMegaBullet(new Vector2(0f, 1f), 2f, 0.97f, 120);
                        xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iBulletHellCounter >= 300)
                    {
                        this.ChangeBulletHellPhase(21, 0);
                    }
                }
                else if (iBulletHellPhase == 21)
                {
                    if (iBulletHellCounter % 120 == 0)
                    {
                        FireMegaBullet(new Vector2(0.7f, 0.3f), 2f, 0.97f, 120);
                        FireMegaBullet(new Vector2(-0.7f, 0.3f), 2f, 0.97f, 120);

                        xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iBulletHellCounter % 100 == 0)
                    {
                        for (int i = 16; i <= 32; i += 2)
                        {
                            float fRot = ((i / 32f) * MathHelper.TwoPi);
                            this.FireOrbitBullet(iBulletHellCounter % 200 < 100 ? 1 : -1, -MathHelper.Pi + fRot, 0.0025f, 1f);
                            xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                    if (iBulletHellCounter >= 300)
                    {
                        // As in phase 13, the next phase starts at 100 with the laser started on
                        // both sides.
                        this.ChangeBulletHellPhase(22, 100);
                        this.iFireLaserCooldown = 0;
                        this.SendClientInstruction(4, new float[] { });
                    }
                }
                else if (iBulletHellPhase == 22)
                {
                    if (iBulletHellCounter % 60 == 0)
                    {
                        for (int i = 16; i <= 32; i += 2)
                        {
                            float fRot = ((i / 32f) * MathHelper.TwoPi);
                            this.FireOrbitBullet(iBulletHellCounter % 120 < 60 ? 1 : -1, -MathHelper.Pi + fRot, 0.0025f, 1f);
                            xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }

                    this.UpdateLaser();

                    // Homing volleys fire when the counter modulo 200 is 0, 10, 20 or 30. The
                    // resulting iStart of 0 to 3 fires 12, 10, 8 or 6 bullets with start speeds 2,
                    // 1.5, 1 and 0.5.
                    if (iBulletHellCounter % 200 == 0 || iBulletHellCounter % 200 == 10 || iBulletHellCounter % 200 == 20 || iBulletHellCounter % 200 == 30)
                    {
                        int iStart = (iBulletHellCounter % 200 / 10);
                        // With no locked player, the first PlayerEntity in the target list is
                        // borrowed for this volley and the lock is cleared again afterwards. If
                        // there is no player at all, nothing fires.
                        bool bFake = this.xPlayerLockedOnto == null;
                        if (bFake)
                        {
                            List<WorldActor> lxForTarget = Program.game._Enemy_GetTargetList(this, true);
                            for (int i = 0; i < lxForTarget.Count; i++)
                            {
                                if (!(lxForTarget[i] is PlayerEntity))
                                {
                                    lxForTarget.RemoveAt(i--);
                                }
                            }
                            if (lxForTarget.Count > 0)
                            {
                                this.xPlayerLockedOnto = lxForTarget[0];
                            }
                        }
                        if (xPlayerLockedOnto != null)
                        {
                            FireDelayedHomingBullet((xPlayerLockedOnto as PlayerEntity).Owner, iStart, 2f - (0.5f * (iBulletHellCounter % 200 / 10)), 3f);
                        }
                        if (bFake)
                        {
                            xPlayerLockedOnto = null;
                        }

                    }

                    // Phase 100 ends the bullet hell with HP left.
                    if (iBulletHellCounter >= 640)
                    {
                        this.ChangeBulletHellPhase(100, 0);
                    }
                }
                else if (iBulletHellPhase == 30)
                {
                    if (iBulletHellCounter == 10)
                        Program.game.xCamera.SetShake(30);
                    if (iBulletHellCounter == 25)
                        Program.game.xCamera.SetShake(30);
                    if (iBulletHellCounter == 40)
                        Program.game.xCamera.SetShake(20);
                    if (iBulletHellCounter == 55)
                        Program.game.xCamera.SetShake(10);
                    if (iBulletHellCounter == 65)
                        Program.game.xCamera.SetShake(10);

                    // Phase 30 combines the mega bullets of phase 10 with the orbit fans every 100
                    // ticks and opens the launchers at 240, 260 and 280.
                    if (iBulletHellCounter % 120 == 0)
                    {
                        FireMegaBullet(new Vector2(-0.7f, 0.3f), 2f, 0.97f, 120);
                        xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iBulletHellCounter % 120 == 0)
                    {
                        FireMegaBullet(new Vector2(0.7f, 0.3f), 2f, 0.97f, 120);
                        xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iBulletHellCounter % 150 == 0)
                    {
                        FireMegaBullet(new Vector2(0f, 1f), 2f, 0.97f, 120);
                        xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iBulletHellCounter % 100 == 0)
                    {
                        for (int i = 16; i <= 32; i += 2)
                        {
                            float fRot = ((i / 32f) * MathHelper.TwoPi);
                            this.FireOrbitBullet(iBulletHellCounter % 200 < 100 ? 1 : -1, -MathHelper.Pi + fRot, 0.0025f, 1f);
                            xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                    if (iBulletHellCounter == 240)
                    {
                        this.iMissilesToFire = 4 + this.iAngerStage * 4;
                        this.iMissileCycle = 10;
                        (xRightRocketA.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (xLeftRocketA.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else if (iBulletHellCounter == 260)
                    {
                        (xRightRocketC.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (xLeftRocketC.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else if (iBulletHellCounter == 280)
                    {
                        (xRightRocketB.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        (xLeftRocketB.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }

                    if (iBulletHellCounter >= 300)
                    {
                        this.ChangeBulletHellPhase(31, 0);
                    }
                }
                //term 2c -homings
                else if (iBulletHellPhase == 31)
                {
                    // One launch every 50 ticks with a 300-tick cooldown (6 × 50).
                    if (iBulletHellCounter % 50 == 0)
                    {
                        FireMissile(50 * 6);
                    }

                    if (iBulletHellCounter % 200 == 0 || iBulletHellCounter % 200 == 10 || iBulletHellCounter % 200 == 20 || iBulletHellCounter % 200 == 30)
                    {
                        int iStart = (iBulletHellCounter % 200 / 10);
                        bool bFake = this.xPlayerLockedOnto == null;
                        if (bFake)
                        {
                            List<WorldActor> lxForTarget = Program.game._Enemy_GetTargetList(this, true);
                            for (int i = 0; i < lxForTarget.Count; i++)
                            {
                                if (!(lxForTarget[i] is PlayerEntity))
                                {
                                    lxForTarget.RemoveAt(i--);
                                }
                            }
                            if (lxForTarget.Count > 0)
                            {
                                this.xPlayerLockedOnto = lxForTarget[0];
                            }
                        }
                        if (xPlayerLockedOnto != null)
                        {
                            FireDelayedHomingBullet((xPlayerLockedOnto as PlayerEntity).Owner, iStart, 2f - (0.5f * (iBulletHellCounter % 200 / 10)), 3f);
                        }
                        if (bFake)
                        {
                            xPlayerLockedOnto = null;
                        }
                    }

                    // Orbit fans every 50 ticks, alternating spin with every fan.
                    if (iBulletHellCounter % 50 == 0)
                    {
                        for (int i = 16; i <= 32; i += 2)
                        {
                            float fRot = ((i / 32f) * MathHelper.TwoPi);
                            this.FireOrbitBullet(iBulletHellCounter % 100 < 50 ? 1 : -1, -MathHelper.Pi + fRot, 0.0025f, 1f);
                            xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }

                    if (iBulletHellCounter >= 300)
                    {
                        // Phase 32 starts at counter 100 with the laser started on both sides.
                        this.ChangeBulletHellPhase(32, 100);
                        this.iFireLaserCooldown = 0;
                        this.SendClientInstruction(4, new float[] { });
                    }
                }
                    //term3 - LASER
                else if (iBulletHellPhase == 32)
                {
                    if (iBulletHellCounter % 50 == 0)
                    {
                        for (int i = 16; i <= 32; i += 2)
                        {
                            float fRot = ((i / 32f) * MathHelper.TwoPi);
                            this.FireOrbitBullet(iBulletHellCounter % 100 < 50 ? 1 : -1, -MathHelper.Pi + fRot, 0.0025f, 1f);
                            xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }

                    if (iBulletHellCounter % 120 == 0)
                    {
                        FireMegaBullet(new Vector2(0.7f, 0.3f), 2f, 0.97f, 120);
                        FireMegaBullet(new Vector2(-0.7f, 0.3f), 2f, 0.97f, 120);

                        xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                    }

                    // Here the homing pattern repeats every 100 ticks instead of 200, so four
                    // volleys come every 100 ticks.
                    if (iBulletHellCounter % 100 == 0 || iBulletHellCounter % 100 == 10 || iBulletHellCounter % 100 == 20 || iBulletHellCounter % 100 == 30)
                    {
                        int iStart = (iBulletHellCounter % 100 / 10);
                        bool bFake = this.xPlayerLockedOnto == null;
                        if (bFake)
                        {
                            List<WorldActor> lxForTarget = Program.game._Enemy_GetTargetList(this, true);
                            for (int i = 0; i < lxForTarget.Count; i++)
                            {
                                if (!(lxForTarget[i] is PlayerEntity))
                                {
                                    lxForTarget.RemoveAt(i--);
                                }
                            }
                            if (lxForTarget.Count > 0)
                            {
                                this.xPlayerLockedOnto = lxForTarget[0];
                            }
                        }
                        float fVel = 2f - (0.5f * (iBulletHellCounter % 100 / 10));

                        if (xPlayerLockedOnto != null)
                        {
                            FireDelayedHomingBullet((xPlayerLockedOnto as PlayerEntity).Owner, iStart, fVel, 3f);
                        }
                        if (bFake)
                        {
                            xPlayerLockedOnto = null;
                        }
                    }



                    if (iBulletHellCounter % 40 == 0)
                    {
                        FireMissile(40 * 6);
                    }
                    this.UpdateLaser();
                    if (iBulletHellCounter >= 640)
                    {
                        // Phase 101 ends the bullet hell at 0 HP.
                        this.ChangeBulletHellPhase(101, 0);
                    }
                }
                else if (iBulletHellPhase == 100)
                {


                    // Ending with HP left: a cue at tick 10, the symbol and loop sound stopped at
                    // 40, head animation 9 at 60, and at 85 a return to Chillin with cleared tips
                    // and the "InBullet" mark removed on the server.
                    if (iBulletHellCounter == 10)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_BulletHellEnd_A");
                    }
                    if (iBulletHellCounter == 40)
                    {
                        if (this.xBulletHellSymbol != null)
                            this.xBulletHellSymbol.xRenderComponent.AsAnimated().SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                        if (this.xBulletHellBaseSoundWrapper != null)
                        {
                            this.xBulletHellBaseSoundWrapper.Stop();
                            this.xBulletHellBaseSoundWrapper = null;
                        }
                    }

                    if (iBulletHellCounter == 60)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);
                    }

                    if (iBulletHellCounter == 85)
                    {
                        this.enCurrentAction = GundamAction.Chillin;
                        iCounter = 0;
                        Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("InBullet");
                        }
                    }
                }
                else if (iBulletHellPhase == 101)
                {
                    // Ending at 0 HP: the same stop at tick 40, then a red charge-up from 150 to
                    // 250, spawning (counter − 150) / 20 balls (up to 5) every 6 ticks and scaling
                    // to 0.7 by tick 210.
                    if (iBulletHellCounter == 40)
                    {
                        if (this.xBulletHellSymbol != null)
                            this.xBulletHellSymbol.xRenderComponent.AsAnimated().SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                        if (this.xBulletHellBaseSoundWrapper != null)
                        {
                            this.xBulletHellBaseSoundWrapper.Stop();
                            this.xBulletHellBaseSoundWrapper = null;
                        }
                    }
                    if (iBulletHellCounter >= 150 && iBulletHellCounter <= 250)
                    {
                        float fScale = (((iBulletHellCounter - 150) / 60f) * 0.7f);
                        if (fScale > 0.7f)
                            fScale = 0.7f;
                        if (iBulletHellCounter % 6 == 0)
                        {
                            for (int i = 0; i < (iBulletHellCounter - 150) / 20; i++)
                            {
                                Vector2 v2Dir = Utility.RandomizeVector2Direction(Program.game.randomInVisual);

                                _Effect_MovingAnimated xChargeBulletEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(318f, 188f) - v2Dir * 20f, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamBulletHell_ChargeBall, v2Dir * 0.5f, 40, 6, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                                xChargeBulletEffect.fScaleMod = 0.975f;
                                xChargeBulletEffect.xRenderComponent.fScale = fScale;
                            }
                        }
                    }
                    // At tick 270 the head explodes 35 units to its left and moves into overheat
                    // phase 4. Any pending missile cycle and salvo are cancelled.
                    if (iBulletHellCounter == 270)
                    {
                        this.enCurrentAction = GundamAction.PreparingForOverheat;
                        iOverHeatPhase = 4;
                        iCounter = 0;
                        this.iMissileCycle = 0;
                        this.iMissilesToFire = 0;
                        xOwner.xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
                        xBody.xRenderComponent.AsAnimated().SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);

                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(-35f,0f), SoG.SortedAnimated.SortedAnimatedEffects.ExplosionRed, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

                        Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_Death");

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("InBullet");
                        }
                    }
                }
            }
            else if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Server-only handling of every action without its own branch. It does anything
                // only while Chillin, or while a laser or missile cycle is still running.
                if (iLaserPhaser > 0 || iMissileCycle > 0 || enCurrentAction == GundamAction.Chillin)
                {
                    #region vents
                    if (enCurrentAction == GundamAction.Chillin)
                    {
                        if (iCounter % 300 == 0)
                        {
                            // RestartIfPlaying replays the vent animation from its start even if
                            // it is still playing.
                            xVentilLeft.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
                            xVentilRight.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
                        }
                    }
                    #endregion

                    if(enCurrentAction == GundamAction.Chillin || this.iMissileCycle > 0)
                    {
                        iFireMissileCooldown--;
                        // Server version of the roulette hop. It looks for the next occupied slot
                        // but stops after 11 extra lookups. On the last hop it stores the
                        // highlighted player as xBonusMissileTarget; if no slot was found, the
                        // target is cleared and the tracker is hidden.
                        if (this.iMissileLock_NumberOfSwitches > 0)
                        {
                            iMissileLock_Counter++;
                            if (iMissileLock_Counter % 20 == 0)
                            {
                                iMissileLock_NumberOfSwitches--;
                                PlayerView xView = null;
                                byte byFound = (byte)((this.iMissileLock_PlayerNumberTargetedNow + 1) % 4);
                                xView = Program.game._Player_GetPlayerViewByNumber(byFound, false);
                                int iTimeout = 0;
                                while (xView == null)
                                {
                                    byFound = (byte)((byFound + 1) % 4);
                                    xView = Program.game._Player_GetPlayerViewByNumber(byFound, false);
                                    iTimeout++;
                                    if (iTimeout > 10)
                                        break;
                                }
                                if(xView != null)
                                {
                                    iMissileLock_PlayerNumberTargetedNow = byFound;
                                    xMissileTargetTracker.xRenderComponent.xTransform = Program.game._Player_GetPlayerViewByNumber((byte)iMissileLock_PlayerNumberTargetedNow, true).xEntity.xTransform;
                                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                                    if (iMissileLock_NumberOfSwitches == 0)
                                    {
                                        this.xMissileTargetTracker.xRenderComponent.AsAnimated().SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                                        this.xBonusMissileTarget = xView.xEntity;
                                        xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                                    }
                                }
                                else
                                {
                                    xBonusMissileTarget = null;
                                    xMissileTargetTracker.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                                    xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                                }
                            }
                        }

                        // Closing after a salvo. The countdown is set to −10000 when the last
                        // rocket fires, so pair B closes at −10010, C at −10030, and A at −10050.
                        // At that point the cycle ends and the countdown resets to 800, putting
                        // the next salvo 750 ticks away.
                        if (iFireMissileCooldown == -10000 - 50)
                        {
                            (xRightRocketA.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                            (xLeftRocketA.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                            iMissileCycle = 0;
                            iFireMissileCooldown = 800;
                        }
                        else if (iFireMissileCooldown == -10000 - 30)
                        {
                            (xRightRocketC.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                            (xLeftRocketC.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else if (iFireMissileCooldown == -10000 - 10)
                        {
                            (xRightRocketB.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                            (xLeftRocketB.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                            Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_MissilePipesAppear");
                            // Instruction 1 starts the client's closing steps.
                            this.SendClientInstruction(1, new float[] { });
                        }
                        // Below half HP the laser is tied to the salvo: 240 ticks before the
                        // countdown reaches 0, a laser with a cooldown above 0 is started.
                        if (bSynchLaserWithMissiles && iFireMissileCooldown == 240 && iFireLaserCooldown > 0)
                        {
                            iFireLaserCooldown = 0;
                            this.SendClientInstruction(4, new float[] { });
                        }
                        // With more than one player the cycle is marked active 50 ticks earlier.
                        // This keeps the countdown running even if the action leaves Chillin
                        // before the launchers open.
                        if(iFireMissileCooldown == 100 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && Program.game.dixPlayers.Count > 1)
                        {
                            this.iMissileCycle = 10;
                        }
                        // At 50 the launchers start opening with a salvo of 4 + iAngerStage × 4
                        // (12 or 16).
                        if (iFireMissileCooldown == 50)
                        {
                            this.iMissilesToFire = 4 + this.iAngerStage * 4;
                            this.iMissileCycle = 10;
                            (xRightRocketA.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            (xLeftRocketA.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_MissilePipesAppear");

                            // With more than one effective player, the roulette starts on a random
                            // living player with 6 to 8 hops. With one player there is no bonus
                            // target.
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && Program.game._Enemy_GetEffectivePlayerNumber() > 1)
                            {
                                xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);
                                List<int> liNumbers = new List<int>();
                                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                                {
                                    if (!xView.xViewStats.bIsDead)
                                        liNumbers.Add(xView.xEntity.byPlayerNumberOnServer);
                                }
                                this.iMissileLock_PlayerNumberTargetedNow = liNumbers[CAS.RandomInLogic.Next(liNumbers.Count)];
                                this.iMissileLock_NumberOfSwitches = CAS.RandomInLogic.Next(3) + 6;
                                this.xMissileTargetTracker.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                                xMissileTargetTracker.xRenderComponent.xTransform = Program.game._Player_GetPlayerViewByNumber((byte)iMissileLock_PlayerNumberTargetedNow, false).xEntity.xTransform;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                                this.SendClientInstruction(10, new float[] { iMissileLock_PlayerNumberTargetedNow, iMissileLock_NumberOfSwitches });
                                this.iMissileLock_Counter = 0;
                            }
                            else
                            {
                                this.xBonusMissileTarget = null;
                            }

                            // Instruction 0 starts the client's opening steps.
                            this.SendClientInstruction(0, new float[] { });
                        }
                        else if (iFireMissileCooldown == 30)
                        {
                            (xRightRocketC.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            (xLeftRocketC.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else if (iFireMissileCooldown == 10)
                        {
                            (xRightRocketB.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            (xLeftRocketB.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else if (iFireMissileCooldown == -30)
                        {
                            // At −30 the salvo waits for the roulette. While hops remain, the
                            // countdown is pushed back up by one each tick, holding it at −30;
                            // once the hops are done, firing mode (cycle 1) begins.
                            if(this.iMissileLock_NumberOfSwitches > 0)
                            {
                                this.iFireMissileCooldown++;
                            }
                            else
                            {
                                this.iMissileCycle = 1;
                            }
                        }

                        // Fire interval of 20 ticks, or 14 when DifficultySetting is above 0, cut
                        // by a sixth (integer division) while a bonus target is set: 20 becomes 17
                        // and 14 becomes 12.
                        int iFreq = 20;
                        if (CAS.DifficultySetting > 0)
                        {
                            iFreq = 14;
                        }
                        if(this.xBonusMissileTarget != null)
                            iFreq -= iFreq / 6;

                        // A rocket counts only when FireMissile finds a ready launcher. The
                        // cooldown it sets is six intervals, so six launchers fired one interval
                        // apart come back in turn.
                        if (iMissileCycle == 1 && iCounter % iFreq == 0)
                        {
                            if (this.FireMissile(iFreq * 6))
                            {

                                iMissilesToFire--;
                                if (iMissilesToFire == 0)
                                {
                                    // The last rocket switches to closing and starts the −10000
                                    // countdown. The right screen shows 13 if a bonus target was
                                    // used.
                                    this.iMissileCycle = 2;
                                    this.iFireMissileCooldown = -10000;
                                    if (xBonusMissileTarget != null)
                                    {
                                        xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                                    }

                                }
                            }
                        }
                    }

                    // The server steps the laser only while Chillin or while a laser is already
                    // running.
                    if (enCurrentAction == GundamAction.Chillin || this.iLaserPhaser > 0)
                    {
                        this.UpdateLaser();
                    }
                }
            }
        }

        public ClientUnique xClienStuff = new ClientUnique();

        /// <summary>
        /// Laser state machine, stepped once per call. It starts when the cooldown is 0 or less and
        /// the laser is idle, then charges for 72 ticks with a second cue at 54, beams for 420
        /// ticks with the damaging box added at tick 85, and winds down for 20 ticks. Stomach and
        /// beam use their alternative animations at 0 HP.
        /// </summary>
        public void UpdateLaser()
        {
            if (iFireLaserCooldown <= 0 && iLaserPhaser == 0)
            {
                this.iLaserPhaser = 1;
                if(xOwner.xBaseStats.iHP > 0)
                    xStomach.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                else
                    xStomach.xRenderComponent.AsAnimated().SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);

                Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_LaserAttack_StartA");
            }
            if (iLaserPhaser >= 1)
            {
                this.iLaserCounter++;
                if (iLaserPhaser == 1)
                {
                    if (iLaserCounter == 54)
                        Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_LaserAttack_StartB");
                    if (iLaserCounter >= 72)
                    {
                        this.iLaserPhaser = 2;
                        this.iLaserCounter = 0;
                        // The beam effect appears under the head at (318, 256) when charging
                        // completes.
                        xStomachBeam = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(318, 256f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamStomach_Laser, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                        if (xOwner.xBaseStats.iHP <= 0)
                            xStomachBeam.xRenderComponent.AsAnimated().SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
                else if (iLaserPhaser == 2)
                {
                    // At tick 85 of the beam the mid cue starts. The server builds the attack
                    // once, registered for the enemy, player and dynamic-environment layers.
                    if (iLaserCounter == 85)
                    {
                        xLaserSoundWrapper = Program.game.xSoundSystem.PlayCue("Gund4m_LaserAttack_Mid", xOwner);

                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            if (xLaserAP == null)
                            {
                                xLaserAP = new AttackPhase(xOwner);
                                xLaserAP.lenLayers.Add(Collider.ColliderLayers.Enemies);
                                xLaserAP.lenLayers.Add(Collider.ColliderLayers.Players);
                                xLaserAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                                // The hitbox is 17 wide and 164 tall, from (311, 255) to (328,
                                // 419), lined up with the beam effect.
                                BoxCollider xColl = new BoxCollider(new Rectangle(311, 255, 17, 164));
                                xColl.xOwnerObject = xOwner;
                                xLaserAP.lxCurrentColliders.Add(xColl);
                                xColl.xAttackPhase = xLaserAP;
                                xLaserAP.xStats.iBreakingPower = 9;
                                xLaserAP.xStats.fKnockBack = 35f;
                                xLaserAP.xStats.v2SideKnockbackOverride = new Vector2(0f, 1f) * 1f; 
                                // Damage is 100 + 2 × base ATK, so a base ATK of 30 deals 160, and
                                // it crushes every guard except a perfect one.
                                xLaserAP.xStats.iBaseDamage = 100 + xOwner.xBaseStats.iBaseATK * 2;
                                xLaserAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                                xLaserAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                                xLaserAP.xStats.enAttackType = AttackStats.Type.Physical;
                                xLaserAP.xStats.bKnockBackOwner = false;
                                xLaserAP.xStats.sAttackHandle = "GundamLaser";
                                xLaserAP.RegisterCurrent();
                                xLaserAP.lxCurrentColliders[0].ibitLayers = 1;
                            }
                        }
                    }
                    // The hit list is emptied on every tick of the beam stage, so it never keeps
                    // targets from earlier ticks.
                    if (xLaserAP != null)
                    {
                        xLaserAP.lxHitEntities.Clear();
                    }
                    // After 7 × 60 = 420 ticks the beam stops: the cue stops, the beam animation
                    // ends, and the server removes the attack.
                    if (iLaserCounter >= (60 * 7))
                    {
                        this.iLaserPhaser = 3;
                        this.iLaserCounter = 0;
                        if (xLaserSoundWrapper != null)
                        {
                            xLaserSoundWrapper.Stop();
                            xLaserSoundWrapper = null;
                        }
                        if (xOwner.xBaseStats.iHP > 0)
                            xStomachBeam.xRenderComponent.AsAnimated().SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                        else
                            xStomachBeam.xRenderComponent.AsAnimated().SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            if (xLaserAP != null)
                            {
                                xLaserAP.UnregisterCurrent();
                                xLaserAP = null;
                            }
                        }
                    }
                }
                else if (iLaserPhaser == 3)
                {
                    if (iLaserCounter >= 20)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_LaserAttack_End");
                        xStomachBeam = null;
                        if (xOwner.xBaseStats.iHP > 0)
                            xStomach.xRenderComponent.AsAnimated().SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                        else
                            xStomach.xRenderComponent.AsAnimated().SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);

                        this.iLaserCounter = 0;
                        this.iLaserPhaser = 0;
                        // The next cooldown is 600 − 40 × DifficultySetting, for example 520 at
                        // setting 2. Only something that zeroes it can start the next laser.
                        this.iFireLaserCooldown = 600 - CAS.DifficultySetting * 40;
                    }
                }

            }
        }
        #region thingies
        /// <summary>
        /// Server only. It picks the first ready launcher in the order left A, right A, left B,
        /// right B, left C, right C, plays its animation 3, sets its cooldown to iDelay and sends
        /// instruction 2. It returns false on clients or when all six are cooling down.
        /// </summary>
        public bool FireMissile(int iDelay)
        {
            if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return false;
            }
            SortedAnimated xRocket = null;

            if (liRocketCooldowns[this.GetRocketAsInt(this.xLeftRocketA)] <= 0)
                xRocket = this.xLeftRocketA;
            else if (liRocketCooldowns[this.GetRocketAsInt(this.xRightRocketA)] <= 0)
                xRocket = this.xRightRocketA;
            else if (liRocketCooldowns[this.GetRocketAsInt(this.xLeftRocketB)] <= 0)
                xRocket = this.xLeftRocketB;
            else if (liRocketCooldowns[this.GetRocketAsInt(this.xRightRocketB)] <= 0)
                xRocket = this.xRightRocketB;
            else if (liRocketCooldowns[this.GetRocketAsInt(this.xLeftRocketC)] <= 0)
                xRocket = this.xLeftRocketC;
            else if (liRocketCooldowns[this.GetRocketAsInt(this.xRightRocketC)] <= 0)
                xRocket = this.xRightRocketC;

            if (xRocket != null)
            {
                xRocket.xRenderComponent.AsAnimated().SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                liRocketCooldowns[this.GetRocketAsInt(xRocket)] = iDelay;
                this.SendClientInstruction(2, new float[] { GetRocketAsInt(xRocket) });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses where the rocket lands, a random point in recMissileTargetRec or the bonus
        /// target's current position, and its speed, 3.5 + 0.5 × (DifficultySetting + iAngerStage).
        /// With setting 1 and stage 3 the speed is 5.5.
        /// </summary>
        public void FireRocket(Vector2 v2Pos, Vector2 v2Dir)
        {
            Random r = Program.game.randomInLogic;
            Rectangle recTarg = recMissileTargetRec;
            Vector2 v2Targ = new Vector2(recTarg.X + r.Next(recTarg.Width), recTarg.Y + r.Next(recTarg.Height));
            float fVel = 3.5f + 0.5f * (CAS.DifficultySetting + this.iAngerStage);
            if (xBonusMissileTarget != null)
            {
                this.bLastMissileFiredOnTarget = true;
                v2Targ = xBonusMissileTarget.xTransform.v2Pos;
            }
            else
                this.bLastMissileFiredOnTarget = false;
            this.FireRocket(v2Pos, v2Dir, v2Targ, fVel);
        }

        /// <summary>
        /// Spawns the rocket spell and its smoke. The server then sets damage to ATK + 50 + 2 ×
        /// DifficultySetting and knockback to 15; clients instead delay the rocket by 85% of their
        /// frame delay. It ends by sending instruction 3, which a client routes back into this
        /// method.
        /// </summary>
        public void FireRocket(Vector2 v2Pos, Vector2 v2Dir, Vector2 v2EndTarget, float fVelocity)
        {
            Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_MissileFire_B");
            _EnemySpells_Rocket xRocket = (_EnemySpells_Rocket)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.EnemyBoss_GundamRocket, xOwner, v2Pos, false, new float[] { });
            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketSmoke, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xRocket.v2EndTarget = v2EndTarget;
            xRocket.v2Direction = v2Dir;
            xRocket.v2FireDirection = v2Dir;
            xRocket.fVelocity = fVelocity;

            if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xRocket.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK + 50 + CAS.DifficultySetting * 2;
                xRocket.xAttackPhasePlayer.xStats.fKnockBack = 15f;

                // A landing point within 25 units of either hand's start position is moved to 25
                // below the left hand's start Y, keeping its X.
                if (Vector2.Distance(xRocket.v2EndTarget, xLeftHand.v2StartPos) < 25f || Vector2.Distance(xRocket.v2EndTarget, xRightHand.v2StartPos) < 25f)
                    xRocket.v2EndTarget.Y = this.xLeftHand.v2StartPos.Y + 25f;

            }
            else
            {
                xRocket.iDelayToCover = (int)(CAS.ClientDelayInFrames * 0.85f);
            }




            // The sprite is rotated to match the launch direction, not the landing point.
            xRocket.xRenderComponent.fRotation = -Utility.Vector2ToRadians(v2Dir) + MathHelper.Pi;
            this.SendClientInstruction(3, new float[] { v2Pos.X, v2Pos.Y, v2Dir.X, v2Dir.Y, v2EndTarget.X, v2EndTarget.Y, fVelocity });
        }

        /// <summary>
        /// On the server, fires a ring of 12 − 2 × iMod bullets spaced 2π / (24 − 4 × iMod) apart,
        /// shifted by 0.1 rad. With iMod 0 that is 12 bullets 15° apart over 165°; with iMod 3, 6
        /// bullets 30° apart. It first sends marker 1 with the current spell id pool so clients can
        /// spawn their copies from the same id.
        /// </summary>
        public void FireDelayedHomingBullet(PlayerView xTarget, int iMod, float fMaxVelocity, float fAfterAimVelocity)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage();
                msg.Write((byte)1);
                // The target is identified by its connection id, which the client branch uses to
                // look it up in dixPlayers.
                msg.Write(xTarget.iConnectionIdentifier);
                msg.Write(iMod);
                msg.Write(fMaxVelocity);
                msg.Write(fAfterAimVelocity);
                msg.Write(ISpellInstance.iIDPool);
                SendMessage(msg);
            }

            for (int i = 0; i < 12 - (iMod * 2); i++)
            {
                float fRot = ((i / (24f - (iMod * 4))) * MathHelper.TwoPi);
                Vector2 v2Mov = Utility.RadiansToVector2(fRot + 0.1f);
                this.FireDelayedHomingBullet(fMaxVelocity, fAfterAimVelocity, v2Mov, xTarget.xEntity.xTransform);
                xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }
        /// <summary>
        /// Client copy of the ring. It sets the shared id pool to the server's value first, so the
        /// bullets it spawns take the same ids in the same order.
        /// </summary>
        public void FireDelayedHomingBulletClient(PlayerView xTarget, int iMod, float fMaxVelocity, float fAfterAimVelocity, ushort iStartAtID)
        {
            ISpellInstance.iIDPool = iStartAtID;
            for (int i = 0; i < 12 - (iMod * 2); i++)
            {
                float fRot = ((i / (24f - (iMod * 4))) * MathHelper.TwoPi);
                Vector2 v2Mov = Utility.RadiansToVector2(fRot + 0.1f);
                this.FireDelayedHomingBullet(fMaxVelocity, fAfterAimVelocity, v2Mov, xTarget.xEntity.xTransform);
                xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// Spawns one bullet at the core (320, 190) with freeze time 10, aim time 50, start and
        /// post-aim speeds, and the transform to aim at. Damage is ATK + 40 + 8 ×
        /// DifficultySetting, lifetime 600, and it is active only inside the arena rectangle.
        /// </summary>
        public void FireDelayedHomingBullet(float fMaxVelocity, float fAfterAimVelocity, Vector2 v2StartMove, TransformComponent xAimTowards)
        {
            _EnemySpells_DelayedHomingBullet xBullet = (_EnemySpells_DelayedHomingBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.EnemyBoss_GundamBulletC, xOwner, new Vector2(320f, 190f), false, new float[0]);
            xBullet.xSpellOwner = xOwner;
            xBullet.fVelocityAfterAim = fAfterAimVelocity;
            xBullet.fVelocityAtStart = fMaxVelocity;
            xBullet.v2MoveDir = v2StartMove;
            xBullet.xAimTowards = xAimTowards;
            xBullet.iFreezeTime = 10;
            xBullet.iAimTime = 50;
            (xBullet.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 3f;
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 10f; 
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK + 40 + CAS.DifficultySetting * 8;
            xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            xBullet.iDestroyAt = 600;
            // The arena rectangle spans (135, 272) to (508, 444); the orbit and mega bullets use
            // the same one.
            xBullet.recOnlyActivateWithin = new Rectangle(135, 272, 373, 172);
            // In RogueLike mode the bullet's environment attack is unregistered.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                xBullet.xAttackPhaseEnvironment.UnregisterCurrent();
            xBullet.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Server-only orbit bullet from the core. Spin direction, start angle, angular speed and
        /// outward speed are passed as spell parameters and also set on the instance. Damage is ATK
        /// + 50 + 6 × DifficultySetting.
        /// </summary>
        public void FireOrbitBullet(int iRotDir, float fRotStart, float fRotVelocity, float fDistanceVelocity)
        {


            if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            Vector2 v2P = new Vector2(320f, 190f);
            _EnemySpells_GenericOrbitBullet xBullet = (_EnemySpells_GenericOrbitBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.EnemyBoss_GundamBulletA, xOwner, v2P, true, new float[] { iRotDir, fRotStart, fRotVelocity, 0, fDistanceVelocity, v2P.X, v2P.Y });
            xBullet.xSpellOwner = xOwner;
            xBullet.fCurRot = fRotStart;
            xBullet.iRotDir = iRotDir;
            xBullet.fRotSpeed = fRotVelocity;
            xBullet.fDistanceSpeed = fDistanceVelocity;
            xBullet.xOrbitTransform = new TransformComponent(v2P);
            (xBullet.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 3f;
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 10f; 
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK + 50 + CAS.DifficultySetting * 6;
            xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            xBullet.recOnlyActivateWithin = new Rectangle(135, 272, 373, 172);
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                xBullet.xAttackPhaseEnvironment.UnregisterCurrent();
            xBullet.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Server-only mega bullet, the heaviest shot here. Damage is 3 × ATK + 150 + 8 ×
        /// DifficultySetting (ATK 20 at setting 1 gives 218), knockback is 50, and it lives
        /// iSurviveTime ticks (120 in every call here).
        /// </summary>
        public void FireMegaBullet(Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            _EnemySpells_GundamMegabullet xBullet = (_EnemySpells_GundamMegabullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.EnemyBoss_GundamBulletD, xOwner, new Vector2(320f, 190f), true, new float[] { fVelocity, fAcceleration });
            xBullet.xSpellOwner = xOwner;
            xBullet.fVelocity = fVelocity;
            xBullet.v2Direction = v2Direction;

            (xBullet.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 3f;
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 50f; 
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK * 3 + 150 + CAS.DifficultySetting * 8;
            xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;

            xBullet.iDestroyAt = iSurviveTime;
            xBullet.fAcceleration = fAcceleration;
            xBullet.recOnlyActivateWithin = new Rectangle(135, 272, 373, 172);

            xBullet.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }
        #endregion
        #endregion
        #region turn to int/SortedAnimated
        /// <summary>
        /// Maps a launcher to its index. Anything that matches none of the first five launchers,
        /// null included, gives 5.
        /// </summary>
        public int GetRocketAsInt(SortedAnimated x)
        {
            if (this.xLeftRocketA == x)
                return 0;
            if (this.xLeftRocketB == x)
                return 1;
            if (this.xLeftRocketC == x)
                return 2;
            if (this.xRightRocketA == x)
                return 3;
            if (this.xRightRocketB == x)
                return 4;
            return 5;
        }
        /// <summary>
        /// Inverse of GetRocketAsInt. Any value other than 0 to 4 gives right launcher C.
        /// </summary>
        public SortedAnimated GetIntAsRocket(int x)
        {
            if (x == 0)
                return this.xLeftRocketA;
            if (1 == x)
                return this.xLeftRocketB;
            if (2 == x)
                return this.xLeftRocketC;
            if (3 == x)
                return this.xRightRocketA;
            if (4 == x)
                return this.xRightRocketB;
            return this.xRightRocketC;
        }
        #endregion
    }
}
