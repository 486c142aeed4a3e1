/*
 * Runs a fan-throwing boss as a frame-counted state machine: OnUpdate advances iCounter, and in
 * the idle Chillin state the host pops the next Pattern, refilling from a shuffled Instruction
 * queue, and calls an attack starter. Each starter picks a random seed, reserves a block of spell
 * IDs from SoG.ISpellInstance.iIDPool, switches the boss animation and forwards its arguments
 * through SendClientInstruction, which InstructionsFromServer replays on clients. Animation events
 * reach OnAnimationCallback, which spawns fans through the Create methods, and OnUpdate drives
 * each attack's timeline. Kill flags every fan spell for destruction and leaves only OnUpdate's
 * death branch running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Watchers;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Host and clients run this same behaviour; in most places the host makes the random and ID
    /// choices and clients receive them, so any new random roll or ID allocation must be mirrored
    /// in both paths.
    /// </summary>
    public class TempleGuardianAI : EnemyBehaviour
    {
        /// <summary>
        /// The current state is read by the switch in OnUpdate and by OnAnimationCallback; what
        /// iCounter means depends on which of these values is active.
        /// </summary>
        public enum Action : int {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack,
            SideSpawnFiesta_Startup,
            SideSpawnFiesta,
            PendulumAttack_Startup,
            PendulumAttack,
            TrailFanAttack_Startup,
            GoingForDeath,
        };
        /// <summary>
        /// Each value maps, in NextActionFromPattern, to a single attack call whose arguments
        /// depend on difficulty and HP; the two GoTo values only move the boss.
        /// </summary>
        public enum Pattern : int {
            SideFanRight_Easy,
            SideFanRight_Hard,
            SideFanLeft_Easy,
            SideFanLeft_Hard,
            SideFanDouble_Easy,
            SideFanDouble_Hard,
            Pendulum_Easy,
            Pendulum_Hard,
            DoublePendulum,
            TrailFans_Easy,
            TrailFans_Medium,
            TrailFans_Hard,
            TrailFans_Insane,
            HomingFans_Medium,
            HomingFans_Hard,
            SideSpawnFiesta_Easy,
            SideSpawnFiesta_Medium,
            SideSpawnFiesta_Double,
            SpecialAttack_Variant1,
            SpecialAttack_Variant2,
            SpecialAttack_Variant3,
            SpecialAttack_Variant4,
            GoTo_Top,
            GoTo_Middle
        };
        /// <summary>
        /// FillPatternListFromInstruction expands each value into one to three Pattern entries, and
        /// RandomizeInstructionList builds an eight-entry queue from these values.
        /// </summary>
        public enum Instruction : int {
            SideFanPattern,
            Pendulum,
            HomingFansAndTrailFans,
            SidespawnFiesta,
            Special1,Special2,Special3,Special4,
        };

        /// <summary>
        /// Raised to 1000 in RogueLike mode by the constructor and to at least 500 by
        /// OnHitByAttack.
        /// </summary>
        public float fAggroDistance = 200f;
        /// <summary>
        /// Frame counter for the current action, incremented once at the top of OnUpdate. Attack
        /// timelines compare it against fixed frame numbers, so a jump past a checked value skips
        /// that event. Negative values set on leaving an attack act as an extra pause before the
        /// idle timer reaches its thresholds.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Kill stores the fly-away direction of the death here.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Reseeded with a host-chosen seed at the start of each attack, so host and clients roll
        /// identical layouts only while both draw from it in the same order and the same number of
        /// times.
        /// </summary>
        public Random randSpecialAttack = new Random();
        private int iNextHardUpdate = 0;
        /// <summary>
        /// Once true, Kill returns at once, OnAnimationCallback ignores every event and OnUpdate
        /// runs only its death branch.
        /// </summary>
        private bool bGonnaDie = false;
        /// <summary>
        /// Also carries the side of an attack ("Right", "Left", "Double") and "variant" plus a
        /// number for special attacks; all readers compare exact strings, so the spelling must
        /// match where it is set. ChangeAction empties it.
        /// </summary>
        public string sSubAction = "";//some deaths require variables and this is the playfield for that
        /// <summary>
        /// Vector2.Zero means no destination: OnUpdate walks toward any other value and resets it
        /// to zero on arrival, so the world origin itself cannot be used as a target.
        /// </summary>
        public Vector2 v2CurrentTarget = Vector2.Zero;
        /// <summary>
        /// Destination announced with a ground seal before the boss moves; it is copied into
        /// v2CurrentTarget 25 frames later in special variant 2 and 30 frames later in variant 3 at
        /// strength 2.
        /// </summary>
        public Vector2 v2WantTargetDuringVariant2 = Vector2.Zero;
        /// <summary>
        /// Zero while no homing fans are active; set to 1 when they spawn and raised by one at the
        /// end of each 100-frame cycle in OnUpdate until the fans are destroyed.
        /// </summary>
        public int iHomingSideFansState;
        /// <summary>
        /// Frame count within the current homing cycle; a ping happens at 60 and a launch at 100.
        /// </summary>
        public int iHomingSideFansCounter;
        /// <summary>
        /// Player chosen by PingPlayerForHoming; launched homing fans head for this player's
        /// position at launch time.
        /// </summary>
        public SoG.PlayerView xHomingTargetView;
        public Pattern enPattern;

        /// <summary>
        /// Set directly or through ChangeAction; server-side changes reach clients through
        /// SendAction.
        /// </summary>
        public Action enCurrentAction;
        /// <summary>
        /// NextActionFromPattern sets it to 0, 1 or 2: one step for difficulty above 1 and one for
        /// HP at or below 60%.
        /// </summary>
        public int iSpecialAttackStrength = 0;//used to scale how 'dangerous' a variant becomes
        public float fShieldHPBonusDecay;
        /// <summary>
        /// Index of the next ring fan to reveal; the special-attack branches reveal one fan per
        /// frame, so a 30-fan ring takes 30 frames to appear in full.
        /// </summary>
        public int iCircleAppearCounter;
        /// <summary>
        /// Read by animation event 8: while false the looping throw animation restarts, when true
        /// it advances to the next animation index and the flag is cleared.
        /// </summary>
        private bool bEndLoopingThrow;
        private int iCurrentSpeed;
        /// <summary>
        /// Difficulty tier for pendulum acceleration, trail-fan count and homing waves; special
        /// variant 2 uses it to count destination hops instead.
        /// </summary>
        public int iSubState;


        /// <summary>
        /// CreateOrbitFan adds here unless _OrbitFansAutoAddOverride is set, and
        /// CreateSpecialOrbitFan adds here unconditionally. Its count controls the passive-orbit
        /// respawn and the quiet ambient loop, and DestroyAllOrbitingFans marks and empties it.
        /// </summary>
        private List<_EnemySpells_OrbitFans> lxActiveOrbitFans = new List<_EnemySpells_OrbitFans>();
        /// <summary>
        /// Special variant 1 moves the whole ring here when it starts closing in, so
        /// lxActiveOrbitFans is free for the next ring.
        /// </summary>
        private List<_EnemySpells_OrbitFans> lxGoingDownFans = new List<_EnemySpells_OrbitFans>();
        /// <summary>
        /// Filled in spawn order: indices 0 to 3 are the first four homing fans and 4 to 7 the
        /// extra four at sub-state 1 or above, which is how the homing cycle picks quads.
        /// </summary>
        private List<_EnemySpells_HomingFans> lxKindaHomingFans = new List<_EnemySpells_HomingFans>();
        /// <summary>
        /// Fans of the second pendulum in the double variant; it must hold the same count as
        /// lxActiveOrbitFans because both are indexed with the same start positions.
        /// </summary>
        private List<_EnemySpells_OrbitFans> lxExtraPendulumFans = new List<_EnemySpells_OrbitFans>();
        /// <summary>
        /// Stationary grid of side fans for special variant 2 at strength 1 or more; an empty list
        /// is the cue to build it.
        /// </summary>
        private List<_EnemySpells_SideFans> lxSpecialVariant2Extras = new List<_EnemySpells_SideFans>();
        /// <summary>
        /// Shoot-out fans of special variant 4, removed once they pass distance -110.
        /// </summary>
        private List<_EnemySpells_OrbitFans> lxSpecialVariant4Extras = new List<_EnemySpells_OrbitFans>();
        /// <summary>
        /// Trail fans thrown by the trail attack; the idle state waits until the first of them is
        /// flagged for destruction.
        /// </summary>
        private List<_EnemySpells_LightSpeedFans> lxTrailFans = new List<_EnemySpells_LightSpeedFans>();

        /// <summary>
        /// Queue of instructions consumed front first; refilled by RandomizeInstructionList when
        /// empty.
        /// </summary>
        public List<Instruction> lenUpcomingInstructions = new List<Instruction>();
        /// <summary>
        /// Queue of patterns for the current instruction, consumed front first by the idle state.
        /// </summary>
        public List<Pattern> lenUpcomingPatterns = new List<Pattern>();

        /// <summary>
        /// In the side-spawn attack it counts spawn ticks up to 50. In the pendulum attack it
        /// counts half-swings, and its parity selects which direction the lead fan is accelerated.
        /// </summary>
        public int iSideSpawnCounter;
        private int iThrowCounter;
        /// <summary>
        /// Frames between spawns in the side-spawn attack; it also sets fan speed as 2 * 18 /
        /// frequency, so 18 gives 2, 12 gives 3 and 9 gives 4.
        /// </summary>
        public int iSideSpawnFiestaFrequency = 12;
        /// <summary>
        /// Each of these four fields holds the first of a block of spell IDs that the host reserves
        /// by advancing SoG.ISpellInstance.iIDPool and sends to clients. Both sides then take IDs
        /// with post-increment in the same order, so a fan gets the same ID on every machine. The
        /// side-spawn, pendulum and trail attacks share the first field.
        /// </summary>
        private ushort iSideSpawnFiestaIDPoolStart;
        private ushort iSpecialAttackIDPoolStart;
        private ushort iRegularAttackIDPoolStart;
        private ushort iRegularOrbitIDPoolStart;
        /// <summary>
        /// Set by DoRegularAttack; animation events 2 and 3 space fans by 170 / (count - 1) in
        /// integer division, so 3 fans land at heights 1600, 1685 and 1770 before the playfield
        /// offset.
        /// </summary>
        public ushort iNumberOfSideFans = 3;
        /// <summary>
        /// The constructor sets it to -1; when it is 6 or more the idle state sends the boss to the
        /// top position instead of a random one.
        /// </summary>
        public int iMasterPatterner = 7;
        /// <summary>
        /// Counts passes through the special attack's looping startup event: the first pass adds
        /// the sign effect and the eighth removes it and moves on to animation 5.
        /// </summary>
        private int iSuperAttackStartupLoops = 0;
        /// <summary>
        /// Countdown after the side-spawn attack ends; reaching zero stops the loud ambient fan
        /// loop.
        /// </summary>
        private int iTurnOffFanSwooshAmbientIn = 0;
        /// <summary>
        /// iCounter value at which special variant 3 at strength 1 next reverses its ring; each
        /// reversal pushes it 60 to 179 frames further.
        /// </summary>
        private int iTurnAroundFanThingyIn = 0;
        /// <summary>
        /// Sign effect shown during the special attack startup; it is replaced or dropped by the
        /// startup event and faded out by Kill.
        /// </summary>
        private SoG.SortedAnimated xSignsEffect;
        /// <summary>
        /// Added to every fixed arena coordinate in this class, so changing it moves the whole
        /// attack layout together.
        /// </summary>
        public Vector2 v2PlayfieldOffset = Vector2.Zero;
        /// <summary>
        /// The mirror version fights in its home rectangle: the playfield is moved so that the
        /// arena's middle (375, 1690) lies at the rectangle's center.
        /// </summary>
        public bool bMirrorVersion = false;
        /// <summary>
        /// Called at the start of every OnUpdate and of EnterSideSpawnFiesta. It writes the offset
        /// only for the mirror version with a non-empty home rectangle, so in every other case the
        /// RogueLike or zero offset stays as it is. For example, a home rectangle centred at (1000,
        /// 2000) gives an offset of (625, 310).
        /// </summary>
        private void ApplyMirrorPlayfield()
        {
            if (bMirrorVersion && recHomeRectangle != Rectangle.Empty)
            {
                v2PlayfieldOffset = new Vector2(recHomeRectangle.Center.X, recHomeRectangle.Center.Y) - new Vector2(375, 1690);
            }
        }
        /// <summary>
        /// The loud loop is started by the side-spawn attack; the quiet loop is started and stopped
        /// by OnUpdate depending on whether any orbit or extra pendulum fans exist.
        /// </summary>
        public SoG.SoundSystem.CueWrapper cueAmbientFanLoop,cueSilentAmbientFanLoop;
        /// <summary>
        /// Signed rotation speed of the lead pendulum fan; its sign shows the current swing
        /// direction.
        /// </summary>
        public float fPendulumSpeed;
        /// <summary>
        /// Frames during which the idle state skips its random walk; the GoTo patterns set it to
        /// 100.
        /// </summary>
        public int iDontMoveFor = 0;
        /// <summary>
        /// When not null, CreateOrbitFan adds new fans to this list instead of lxActiveOrbitFans;
        /// every caller sets it right before spawning and sets it back to null right after.
        /// </summary>
        private List<_EnemySpells_OrbitFans> _OrbitFansAutoAddOverride = null;

        /// <summary>
        /// Shared centre of the orbit fans: OnUpdate places it 20 pixels above the boss each frame,
        /// and fans created with it follow the boss by reference.
        /// </summary>
        public TransformComponent xOrbitTransform;
        /// <summary>
        /// Shield overlay effect that follows the boss; ShieldUp creates it, and ShieldCrushed
        /// destroys it and sets the field to null.
        /// </summary>
        public SoG.SortedAnimated xShieldCopy;
        /// <summary>
        /// iMasterPatterner starts at -1, below the value 6 that makes the idle state head to the
        /// top. RogueLike mode widens aggro to 1000 and shifts the arena layout by a fixed offset.
        /// </summary>
        public TempleGuardianAI(SoG.Enemy xEnemy)
        {
            xOwner = xEnemy;
            xOrbitTransform = new TransformComponent(Vector2.Zero);
            iMasterPatterner = -1;
            if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000f;
                v2PlayfieldOffset = new Vector2(-51,-1484);
            }
        }
        /// <summary>
        /// Only the host or a non-networked game computes the death: the direction runs from the
        /// killer to the boss and is scaled by the killing attack's damage modifier, capped at 1.5,
        /// so a 2.0 modifier yields a length of 1.5. Instruction 0 then hands the same vector to
        /// clients, which run Kill through InstructionsFromServer.
        /// </summary>
        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            if (SoG.Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2FlyDir = SoG.Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fDmgModifier = xKillingAP.xStats.fDamageModifier;
                if (fDmgModifier > 1.5f)
                {
                    fDmgModifier = 1.5f;
                }
                v2FlyDir *= fDmgModifier;                                                                                                                                                                                
                Kill(v2FlyDir);
                SendClientInstruction(0, v2FlyDir.X, v2FlyDir.Y);
            }
        }
        /// <summary>
        /// Returns early on a second call, so the host's own call and a later network instruction
        /// do not run the cleanup twice.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
                return;
            // Living players' movement colliders are set to NonGhost so they collide normally
            // again once the fight ends.
            foreach (SoG.PlayerView pv in SoG.Program.game.dixPlayers.Values)
            {
                if (!pv.xViewStats.bIsDead)
                {
                    pv.xEntity.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.NonGhost);
                }
            }
            //some manual housekeep then going into death animation, during this iCounter will be used to determine when to remove the stone form
            if (cueAmbientFanLoop != null)
            {
                cueAmbientFanLoop.Stop();
                cueAmbientFanLoop = null;
            }
            if (cueSilentAmbientFanLoop != null)
            {
                cueSilentAmbientFanLoop.Stop();
                cueSilentAmbientFanLoop = null;
            }
            // Pushed far ahead so the per-frame countdown in OnUpdate stays positive for the rest
            // of the death sequence.
            iNextHardUpdate = 20000;
            DestroyAllOrbitingFans();
            // Scans all active spells, not only this class's lists, and marks each of the five fan
            // spell types with iDestroyCounter = 1; other spell types are left untouched.
            foreach (SoG.ISpellInstance xSpell in SoG.Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xSpell.enType == SoG.SpellCodex.SpellTypes._EnemySkill_TempleGuardian_BendingFan)
                {
                    var xFan = (xSpell as _EnemySpells_BendingSideFans);
                    xFan.iDestroyCounter = 1;
                }
                else if (xSpell.enType == SoG.SpellCodex.SpellTypes._EnemySkill_TempleGuardian_HomingFan)
                {
                    var xFan = (xSpell as _EnemySpells_HomingFans);
                    xFan.iDestroyCounter = 1;
                }
                else if (xSpell.enType == SoG.SpellCodex.SpellTypes._EnemySkill_TempleGuardian_LightspeedFan)
                {
                    var xFan = (xSpell as _EnemySpells_LightSpeedFans);
                    xFan.iDestroyCounter = 1;
                }
                else if (xSpell.enType == SoG.SpellCodex.SpellTypes._EnemySkill_TempleGuardian_MainOrbitFan)
                {
                    var xFan = (xSpell as _EnemySpells_OrbitFans);
                    xFan.iDestroyCounter = 1;
                }
                else if (xSpell.enType == SoG.SpellCodex.SpellTypes._EnemySkill_TempleGuardian_SideFan)
                {
                    var xFan = (xSpell as _EnemySpells_SideFans);
                    xFan.iDestroyCounter = 1;
                }
            }
            // OnUpdate's death branch uses iCounter from here: at 60 frames it plays the final
            // death step.
            enCurrentAction = Action.GoingForDeath;
            iCounter = 0;
            v2RandMoveDir = v2FlyDir;
            // Cancelling the attack phase and the network sync of animation and position lets each
            // machine play the death locally without the host overriding it.
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
            // The sign effect fades over 20 frames instead of vanishing at once.
            if (xSignsEffect != null)
            {
                SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xSignsEffect.xRenderComponent, 20, 1f, 0f), true);
            }
        }
        /// <summary>
        /// Every action falls to the default case, so entering or leaving stasis changes nothing
        /// here.
        /// </summary>
        public override void OnStasisEnter()
        {
            switch (enCurrentAction)
            {
                default:
                    break;
            }
        }
        public override void OnStasisExit()
        {
            switch (enCurrentAction)
            {
                default:
                    break;
            }
        }
        /// <summary>
        /// Pendulum swing logic. OnUpdate calls it every frame while the action is PendulumAttack,
        /// with iCounter reset by the animation event that spawned the fans. At 60 it ends the
        /// throw animation loop, at 90 it hides a first block of fans, and from 120 it swings the
        /// chain and hides a new block on each reversal.
        /// </summary>
        public override void UpdateInStasis()
        {
            switch (enCurrentAction)
            {
                case Action.PendulumAttack:
                    {
                        if (iCounter == 60)
                            bEndLoopingThrow = true;
                        // The attack ends on the increment that pushes iThrowCounter past this,
                        // which means four throws after a right or double start and five after a
                        // left start.
                        int maxThrows = 5;//emergency break
                        // Number of consecutive fans hidden to open a gap; difficulty above 1
                        // makes the gap smaller (2 fans), and the double variant adds one.
                        int iThrowAmount = 3;
                        if (SoG.CAS.DifficultySetting > 1)
                            iThrowAmount = 2;
                        if (sSubAction == "Double")
                            iThrowAmount++;
                        if (iCounter == 90)
                        {
                            // A left start (fans placed at angle Pi by event 6) begins with
                            // iSideSpawnCounter 1 and iThrowCounter 0, so the chain first swings
                            // the other way and the parity checks below stay matched to that
                            // direction.
                            int dir = 0;
                            if (sSubAction == "Left")
                                dir = 1;
                            int iPendulums = 1;
                            iThrowCounter = 1;
                            if (sSubAction == "Double")
                            {
                                iPendulums = 2;
                            }
                            List<_EnemySpells_OrbitFans> lxFans = lxActiveOrbitFans;
                            if (dir == 1)
                            {
                                iThrowCounter = 0;
                                iSideSpawnCounter = 1;
                            }
                            // With 15 fans the start index is 0 to 7; for example, start 4 with 3
                            // fans hides fans 4, 5 and 6. Hidden fans stop registering hits and
                            // scale out over 30 frames.
                            int iStart = randSpecialAttack.Next(lxFans.Count - 7);
                            for (int i = iStart; i < iStart + iThrowAmount; i++)
                            {
                                if (lxFans[i].xAttackPhasePlayer != null)
                                    lxFans[i].xAttackPhasePlayer.UnregisterCurrent();
                                SoG.Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(lxFans[i].xRenderComponent, 30, 1f));
                            }
                            // The second pendulum hides the same indices, so both chains open
                            // their gaps at the same distance from the centre.
                            if (iPendulums == 2)
                                for (int i = iStart; i < iStart + iThrowAmount; i++)
                                {
                                    if (lxExtraPendulumFans[i].xAttackPhasePlayer != null)
                                        lxExtraPendulumFans[i].xAttackPhasePlayer.UnregisterCurrent();
                                    SoG.Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(lxExtraPendulumFans[i].xRenderComponent, 30, 1f));
                                }
                        }
                        if (iCounter >= 120)
                        {
                            // Per-frame acceleration grows with the tier: tier 0 gives 0.0003 and
                            // tier 2 gives 0.0005.
                            float fSpeedChangePer = 0.0003f;
                            fSpeedChangePer += 0.0001f * iSubState;
                            int iPendulums = 1;
                            if (sSubAction == "Double")
                                iPendulums = 2;
                            List<_EnemySpells_OrbitFans> lxFans = lxActiveOrbitFans;
                            for (int iPendulumIndex = 0; iPendulumIndex < iPendulums; iPendulumIndex++)
                            {
                                if (iPendulumIndex == 1)
                                    lxFans = lxExtraPendulumFans;
                                // The parity of iSideSpawnCounter plus the pendulum index selects
                                // the half-swing; adding the index gives the second chain the
                                // opposite parity, so the two chains swing mirrored.
                                if ((iSideSpawnCounter + iPendulumIndex) % 2 == 0)
                                {
                                    // Only the lead chain changes fPendulumSpeed, and the second
                                    // chain reads the same value. Past angle Pi the push is
                                    // doubled, which brings the chain back faster once it
                                    // overshoots.
                                    if (iPendulumIndex == 0)
                                    {
                                        fPendulumSpeed += fSpeedChangePer;
                                        if (lxFans[0].fCurRot > MathHelper.Pi)
                                            fPendulumSpeed += fSpeedChangePer;
                                    }
                                    // A throw happens only after the speed has changed sign and
                                    // iThrowCounter has the parity that belongs to this half.
                                    // Incrementing it flips the parity, so the next throw waits
                                    // for the opposite half-swing.
                                    if (iPendulumIndex == 0 && fPendulumSpeed > 0)
                                    {
                                        if ((iThrowCounter + iPendulumIndex + iPendulumIndex) % 2 == 0)
                                        {
                                            iThrowCounter++;
                                            if (iThrowCounter > maxThrows)
                                            {
                                                EndPendulumAttack();
                                                return;
                                            }
                                            // With 15 fans the new block starts at index 0 to 8;
                                            // fans already shrunk are not scaled out a second
                                            // time.
                                            int iStart = randSpecialAttack.Next(lxFans.Count - 6);
                                            for (int i = iStart; i < iStart + iThrowAmount; i++)//throw some fans
                                            {
                                                if (lxFans[i].xAttackPhasePlayer != null)
                                                    lxFans[i].xAttackPhasePlayer.UnregisterCurrent();
                                                if (lxFans[i].xRenderComponent.fScale == 1)
                                                    SoG.Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(lxFans[i].xRenderComponent, 30, 1f));
                                            }
                                            // Any shrunk fan outside the new hidden block regains
                                            // its hit registration and scales back in, so the gap
                                            // moves instead of growing.
                                            for (int i = 0; i < lxFans.Count; i++)//beam back some ex-fans
                                            {
                                                if (lxFans[i].xRenderComponent.fScale < 1)
                                                {
                                                    if (!(SoG.Utility.IsWithinRange(i, iStart, iStart + iThrowAmount - 1)))
                                                    {
                                                        if (lxFans[i].xAttackPhasePlayer != null)
                                                            lxFans[i].xAttackPhasePlayer.RegisterCurrent();
                                                        SoG.Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(lxFans[i].xRenderComponent, 30));
                                                    }
                                                }
                                            }
                                            if (sSubAction == "Double")
                                            {
                                                for (int i = iStart; i < iStart + iThrowAmount; i++)//throw some fans
                                                {
                                                    if (lxExtraPendulumFans[i].xAttackPhasePlayer != null)
                                                        lxExtraPendulumFans[i].xAttackPhasePlayer.UnregisterCurrent();
                                                    if (lxExtraPendulumFans[i].xRenderComponent.fScale == 1)
                                                        SoG.Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(lxExtraPendulumFans[i].xRenderComponent, 30, 1f));
                                                }
                                                for (int i = 0; i < lxExtraPendulumFans.Count; i++)//beam back some ex-fans
                                                {
                                                    if (lxExtraPendulumFans[i].xRenderComponent.fScale < 1)
                                                    {
                                                        if (!(SoG.Utility.IsWithinRange(i, iStart, iStart + iThrowAmount - 1)))
                                                        {
                                                            if (lxExtraPendulumFans[i].xAttackPhasePlayer != null)
                                                                lxExtraPendulumFans[i].xAttackPhasePlayer.RegisterCurrent();
                                                            SoG.Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(lxExtraPendulumFans[i].xRenderComponent, 30));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The lead fan gets the speed, and each other fan copies the
                                    // angle of the one before it. The loop runs from the end so
                                    // every fan reads its neighbour's value from before this
                                    // frame's copy; fan 3 therefore shows the lead fan's angle
                                    // from three frames earlier, which makes the chain trail
                                    // behind.
                                    lxFans[0].fRotSpeed = fPendulumSpeed;
                                    for (int i = lxFans.Count - 1; i > 0; i--)
                                    {
                                        lxFans[i].fCurRot = lxFans[i - 1].fCurRot;
                                    }
                                    // Passing Pi/2 counts as a half-swing: the parity flips and
                                    // the speed is braked by twice the step, which starts the
                                    // swing back.
                                    if (lxFans[0].fCurRot >= MathHelper.PiOver2 && iPendulumIndex == 0)
                                    {
                                        iSideSpawnCounter++;
                                        fPendulumSpeed -= fSpeedChangePer * 2;
                                    }
                                }
                                else if ((iSideSpawnCounter + iPendulumIndex) % 2 == 1)
                                {
                                    if (iPendulumIndex == 0)
                                    {
                                        fPendulumSpeed -= fSpeedChangePer;
                                        if (lxFans[0].fCurRot < 0)
                                            fPendulumSpeed -= fSpeedChangePer;
                                    }
                                    if (iPendulumIndex == 0 && fPendulumSpeed < 0)
                                    {
                                        // The matching throw check for this half uses odd parity,
                                        // so with the increment in each branch throws alternate
                                        // between the two directions.
                                        if ((iThrowCounter + iPendulumIndex) % 2 == 1)
                                        {
                                            iThrowCounter++;
                                            if (iThrowCounter > maxThrows)
                                            {
                                                EndPendulumAttack();
                                                return;
                                            }
                                            int iStart = randSpecialAttack.Next(lxFans.Count - 6);
                                            for (int i = iStart; i < iStart + iThrowAmount; i++)//throw some fans
                                            {
                                                if (lxFans[i].xAttackPhasePlayer != null)
                                                    lxFans[i].xAttackPhasePlayer.UnregisterCurrent();
                                                if (lxFans[i].xRenderComponent.fScale == 1)
                                                    SoG.Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(lxFans[i].xRenderComponent, 30, 1f));
                                            }
                                            for (int i = 0; i < lxFans.Count; i++)//beam back some ex-fans
                                            {
                                                if (lxFans[i].xRenderComponent.fScale < 1)
                                                {
                                                    if (!(SoG.Utility.IsWithinRange(i, iStart, iStart + iThrowAmount - 1)))
                                                    {
                                                        if (lxFans[i].xAttackPhasePlayer != null)
                                                            lxFans[i].xAttackPhasePlayer.RegisterCurrent();
                                                        SoG.Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(lxFans[i].xRenderComponent, 30));
                                                    }
                                                }
                                            }
                                            if (sSubAction == "Double")
                                            {
                                                for (int i = iStart; i < iStart + iThrowAmount; i++)//throw some fans
                                                {
                                                    if (lxExtraPendulumFans[i].xAttackPhasePlayer != null)
                                                        lxExtraPendulumFans[i].xAttackPhasePlayer.UnregisterCurrent();
                                                    if (lxExtraPendulumFans[i].xRenderComponent.fScale == 1)
                                                        SoG.Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(lxExtraPendulumFans[i].xRenderComponent, 30, 1f));
                                                }
                                                for (int i = 0; i < lxExtraPendulumFans.Count; i++)//beam back some ex-fans
                                                {
                                                    if (lxExtraPendulumFans[i].xRenderComponent.fScale < 1)
                                                    {
                                                        if (!(SoG.Utility.IsWithinRange(i, iStart, iStart + iThrowAmount - 1)))
                                                        {
                                                            if (lxExtraPendulumFans[i].xAttackPhasePlayer != null)
                                                                lxExtraPendulumFans[i].xAttackPhasePlayer.RegisterCurrent();
                                                            SoG.Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(lxExtraPendulumFans[i].xRenderComponent, 30));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    lxFans[0].fRotSpeed = fPendulumSpeed;
                                    for (int i = lxFans.Count - 1; i > 0; i--)
                                    {
                                        lxFans[i].fCurRot = lxFans[i - 1].fCurRot;
                                    }
                                    // Coming back to Pi/2 flips the parity again and brakes in the
                                    // positive direction by twice the step.
                                    if (lxFans[0].fCurRot <= MathHelper.PiOver2 && iPendulumIndex == 0)
                                    {
                                        iSideSpawnCounter++;
                                        fPendulumSpeed += fSpeedChangePer * 2;
                                    }
                                }
                            }
                        }
                    }
                    break;
            }//end of switch hitlist
        }
        /// <summary>
        /// Clears the sub-action, so a caller that needs one must set it after this call, as
        /// OnAdvancedNetworkMessage does.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }
        /// <summary>
        /// Server-only message of type 1 carrying the action as an int, the sub-action string and
        /// the reset flag; OnAdvancedNetworkMessage reads them in that order, so both must change
        /// together.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                var msg = CreateMessage(false);
                msg.Write((byte)1);
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                SendMessage(msg);
            }
        }
        /// <summary>
        /// Only unshielded hits get the impact effect. It is lifted by the boss's virtual height,
        /// attached to the transform of the owner of the hit's stats and drawn 10 pixels higher.
        /// </summary>
        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (SoG.Program.game.bEffectsOn)
                {
                    SoG.IEffect xEffect = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xAtColData.v2PointOfImpact, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        }
        /// <summary>
        /// Client-side replay of host calls: the id selects the method and afParams carry its
        /// arguments as floats, so whole numbers, IDs and seeds are cast back. The attack-starting
        /// ids also set iClientDelayToCover to 85% of the client delay (90% for movement), which
        /// OnClientUpdate spends on double updates to catch up.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)//Kill
            {
                Kill(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 1)//SpawnThePassiveOrbits
            {
                // The ID pool start must be set before spawning because on a client
                // SpawnThePassiveOrbits does not reserve IDs itself and creates fans from this
                // start.
                iRegularOrbitIDPoolStart = (ushort)afParams[0];
                SpawnThePassiveOrbits((int)afParams[1]);
            }
            else if (byInstructionID == 2)//StartSpecialAttack
            {
                int iVariant = (int)afParams[0];
                // The boss is snapped to the host's position so fans spawn at the same places as
                // on the host.
                xOwner.xTransform.SetBoth(new Vector2(afParams[1], afParams[2]));
                iSpecialAttackIDPoolStart = (ushort)afParams[3];
                StartSpecialAttack(iVariant, (int)afParams[4], (int)afParams[5]);
                iClientDelayToCover = (int)(SoG.CAS.ClientDelayInFrames * 0.85f);
            }
            else if (byInstructionID == 3)//DoRegularAttack
            {
                iRegularAttackIDPoolStart = (ushort)afParams[0];
                int iVariant = (int)afParams[1];
                xOwner.xTransform.SetBoth(new Vector2(afParams[2], afParams[3]));
                DoRegularAttack(iVariant, (int)afParams[4]);
                iClientDelayToCover = (int)(SoG.CAS.ClientDelayInFrames * 0.85f);
            }
            else if (byInstructionID == 4)//PingPlayer 
            {
                PingPlayerForHoming(SoG.Program.game._Player_GetPlayerViewByNumber((byte)afParams[0]));
            }
            else if (byInstructionID == 5)//HomingFansHomeIn 
            {
                HomingFansHomeIn(new Vector2(afParams[0], afParams[1]), (int)afParams[2], (int)afParams[3]);
            }
            else if (byInstructionID == 6)//DestroyHomingFans 
            {
                DestroyHomingFans();
            }
            else if (byInstructionID == 7)//EnterSideSpawnFiesta 
            {
                // The side-spawn, pendulum and trail instructions send the seed first and the pool
                // start second, so afParams[1] is the pool start and afParams[0] the seed.
                iSideSpawnFiestaIDPoolStart = (ushort)afParams[1];
                EnterSideSpawnFiesta((int)afParams[0], (int)afParams[2], (int)afParams[3]);
                iClientDelayToCover = (int)(SoG.CAS.ClientDelayInFrames * 0.85f);
            }
            else if (byInstructionID == 8)//EnterPendulumAttack 
            {
                iSideSpawnFiestaIDPoolStart = (ushort)afParams[1];
                EnterPendulumAttack((int)afParams[0], (int)afParams[2], (int)afParams[3]);
                iClientDelayToCover = (int)(SoG.CAS.ClientDelayInFrames * 0.85f);
            }
            else if (byInstructionID == 9)//ThrowTrailFans 
            {
                iSideSpawnFiestaIDPoolStart = (ushort)afParams[1];
                ThrowTrailFans((int)afParams[0], (int)afParams[2]);
                iClientDelayToCover = (int)(SoG.CAS.ClientDelayInFrames * 0.85f);
            }
            else if (byInstructionID == 10)//ShieldCrushed
            {
                // Ids 6 and 11 both destroy the homing fans; 11 is the one DestroyHomingFans
                // sends.
                ShieldCrushed();
            }
            else if (byInstructionID == 11)//DestroyHomingFans
            {
                DestroyHomingFans();
            }
            else if (byInstructionID == 12)//MoveToTarget
            {
                MoveToTarget(new Vector2(afParams[0], afParams[1]));
                iClientDelayToCover = (int)(SoG.CAS.ClientDelayInFrames * 0.9f);
            }
            else if (byInstructionID == 13)//McGuffinShieldCrunch
            {
                // Applies the shield damage the host took in OnHitByAttack, so clients show the
                // same shield HP.
                if (xShieldCopy != null)
                    SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xShieldCopy.xRenderComponent, 25, 1f, 0), true);
                int damage = (int)afParams[0];
                xOwner.xBaseStats.TakeShieldDamage(damage);
                xOwner.xBaseStats.iDamageForReapersBlade = damage;
            }
        }
        /// <summary>
        /// Type 0 sets the locked-on player; a null player puts the boss back into idle with a
        /// fresh counter. Type 1 applies a state sent by SendAction and resets iCounter only when
        /// the host asked.
        /// </summary>
        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            byte HighMessageType = msg.ReadByte();
            if (HighMessageType == 0)
            {
                xPlayerLockedOnto = SoG.Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                    return;
                }
            }
            else if (HighMessageType == 1)
            {
                Action nextAction = (Action)msg.ReadInt32();
                ChangeAction(nextAction);
                sSubAction = msg.ReadString();
                bool bResetCounter = msg.ReadBoolean();
                if (bResetCounter)
                    iCounter = 0;
            }
        }
        /// <summary>
        /// While the shield holds, the hit's full actual damage goes to the shield and is forwarded
        /// to clients as instruction 13; the base handling then still runs for every hit.
        /// </summary>
        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            if (xOwner.xBaseStats.iShieldHP > 0)
            {
                if (xShieldCopy != null)
                    SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xShieldCopy.xRenderComponent, 25, 1f, 0), true);
                xOwner.xBaseStats.TakeShieldDamage(xAtColData.iActualDamage);
                xOwner.xBaseStats.iDamageForReapersBlade = xAtColData.iActualDamage;
                SendClientInstruction(13, xAtColData.iActualDamage);
            }
            base.OnHitByAttack(xAtColData, xAtPhase);
            fAggroDistance = Math.Max(fAggroDistance, 500f);
        }
        /// <summary>
        /// Animation events select behaviour by their first alterable value: 0 is the
        /// special-attack startup loop, 1 spawns a special attack's ring, 2 and 3 throw side fans,
        /// 4 spawns trail, homing or double-side fans, 5 to 7 start the side-spawn or pendulum
        /// attacks, and 8 loops or ends the throw pose.
        /// </summary>
        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            if (bGonnaDie)
                return;
            // Passes 1 to 7 restart animation 4 and pass 8 moves on to animation 5, so animation 4
            // plays eight times before the attack proper begins.
            if (xIns.xEvent.afAlterableValues[0] == 0)//all variants use this code for the earlier loops
            {
                iSuperAttackStartupLoops++;
                if (iSuperAttackStartupLoops == 1)
                {
                    if (xSignsEffect != null)
                    {
                        xSignsEffect.bToBeDestroyed = true;
                        xSignsEffect = null;
                    }
                    xSignsEffect = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_Signs, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    xSignsEffect.xRenderComponent.xTransform = xOwner.xTransform;
                    xSignsEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -40);
                    // An effect still present from an earlier startup is removed first, so only
                    // one sign effect exists at a time.
                    xSignsEffect.xRenderComponent.fVirtualHeight = 200;//so its drawn above the statue
                }
                if (iSuperAttackStartupLoops == 8)
                {
                    if (xSignsEffect != null)
                    {
                        xSignsEffect.bToBeDestroyed = true;
                        xSignsEffect = null;
                    }
                    xOwner.xRenderComponent.SwitchAnimation(5);
                }
                else
                    xOwner.xRenderComponent.SwitchAnimation(4, SoG.Animation.CancelOptions.RestartIfPlaying);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Every player is pulled over 30 frames to a slot in front of the boss: player 1
                // to an offset of (20, 40), player 2 to (-20, 40), player 3 to (0, 50) and any
                // other to (0, 30) from the boss position.
                foreach (SoG.PlayerView pv in SoG.Program.game.dixPlayers.Values)
                {
                    Vector2 v2Target = xOwner.xTransform.v2Pos + new Vector2(0,30);
                    if (pv.xEntity.byPlayerNumberOnServer == 1)
                        v2Target += new Vector2(20, 10);
                    else if(pv.xEntity.byPlayerNumberOnServer==2)
                        v2Target += new Vector2(-20, 10);
                    else if (pv.xEntity.byPlayerNumberOnServer==3)
                        v2Target += new Vector2(0,20);
                    SoG.Program.game._EntityMaster_AddWatcher(new TempleGuardianPlayerForceMove(pv, v2Target, 30), true);
                }
                // The loop count is reset for the next special attack, and the shield goes up at
                // the moment the ring appears.
                iSuperAttackStartupLoops = 0;
                ShieldUp();
                // Variant 1 ring: 30 fans spaced 12 degrees apart starting at -Pi, at distance 100
                // and turning at 0.03 per frame.
                if (sSubAction == "variant1")
                {
                    iCircleAppearCounter = 0;
                    float iMax = 15 * 2;
                    for (int i = 0; i < iMax; i++)
                    {
                        float iRot = ((MathHelper.Pi * 2) / (iMax)) * i;
                        CreateSpecialOrbitFan(1, -MathHelper.Pi + iRot, 0.03f, 1f, 100, iSpecialAttackIDPoolStart++);
                    }
                }
                else if (sSubAction == "variant2")//double circle
                {
                    iCounter = 0;
                    iCircleAppearCounter = 0;
                    float iMax = 10 * 2;
                    for (int i = 0; i < iMax; i++)
                    {
                        float iRot = ((MathHelper.Pi * 2) / (iMax)) * i;
                        _EnemySpells_OrbitFans x = CreateSpecialOrbitFan(1, -MathHelper.Pi + iRot, 0.03f, 1f, 80, iSpecialAttackIDPoolStart++);
                        x.xAttackPhasePlayer.xStats.fKnockBack = 45f;
                    }
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 1f;
                }
                else if (sSubAction == "variant3")//double knd of circle
                {
                    iCircleAppearCounter = 0;
                    float iMaximum = 30;
                    for (int i = 0; i < iMaximum; i++) 
                    {
                        float iRot = ((MathHelper.Pi * 2) / (iMaximum)) * i;
                        _EnemySpells_OrbitFans x = CreateSpecialOrbitFan(1, -MathHelper.Pi + iRot, 0f, 1f, 100, iSpecialAttackIDPoolStart++);
                        x.xRenderComponent.fAlpha = 0;
                    }
                    // At strength 1 the first direction reversal is scheduled 60 to 179 frames in.
                    if (iSpecialAttackStrength == 1)
                    {
                        iTurnAroundFanThingyIn = randSpecialAttack.Next(120) + 60;
                    }
                    // A spoke of fans along -Pi/2 at distances iDist * index. Below strength 2
                    // that is 8 fans at 0, 12, ... 84; at strength 2 spacing is 14 and the indices
                    // IsWithinRange places in 3 to 5 are skipped, which opens a gap in the spoke.
                    int lol = 8;
                    int iDist = 12;
                    if (iSpecialAttackStrength == 2)
                    {
                        iDist = 14;
                        lol = 7;
                    }
                    for (int iWeHiding = 0; iWeHiding < lol; iWeHiding++)
                    {
                        if (iSpecialAttackStrength == 2)
                        {
                            if (SoG.Utility.IsWithinRange(iWeHiding, 3, 5))
                                continue;
                        }
                        // Spoke fans have their blocking collider off, breaking power -1 and start
                        // invisible; they are in lxActiveOrbitFans, so the reveal and rotation
                        // code in OnUpdate applies to them as well.
                        _EnemySpells_OrbitFans x = CreateSpecialOrbitFan(1, -MathHelper.PiOver2, 0f, 1f, iDist * iWeHiding, iSpecialAttackIDPoolStart++);
                        x.colCollider.bIsActive = false;
                        x.xRenderComponent.fAlpha = 0;
                        x.xAttackPhasePlayer.xStats.iBreakingPower = -1;
                    }
                }
                else if (sSubAction == "variant4")
                {
                    iCounter = 0;
                    iCircleAppearCounter = 0;
                    int iMax = 3 * 12;
                    for (int i = 0; i < iMax; i++)
                    {
                        float iRot = ((MathHelper.Pi * 2) / (iMax)) * i;
                        _EnemySpells_OrbitFans x = CreateSpecialOrbitFan(1, -MathHelper.Pi + iRot, 0, 1f, 125, iSpecialAttackIDPoolStart++);
                        x.xRenderComponent.fAlpha = 0;
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                Vector2 v2StarterPos = xOwner.xTransform.v2Pos + new Vector2(38, -42);
                v2StarterPos = new Vector2(630 + v2PlayfieldOffset.X, v2StarterPos.Y);
                int iOffsetPerFan = 170 / (iNumberOfSideFans - 1);
                int iThrowHeightsStart = 1600 + (int)v2PlayfieldOffset.Y;
                for (int i = 0; i < iNumberOfSideFans; i++)
                {
                    ushort iFanID = iRegularAttackIDPoolStart++;
                    CreateSideFan(iFanID, 0, new List<Vector2> { v2StarterPos, v2StarterPos, new Vector2(630 + v2PlayfieldOffset.X, iThrowHeightsStart), new Vector2(630 + v2PlayfieldOffset.X, iThrowHeightsStart), new Vector2(170 + v2PlayfieldOffset.X, iThrowHeightsStart) }, new List<int> { 30, 20, 60, 50, 120 });
                    iThrowHeightsStart += iOffsetPerFan;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                Vector2 v2StarterPos = xOwner.xTransform.v2Pos + new Vector2(-38, -42);
                v2StarterPos = new Vector2(170 + v2PlayfieldOffset.X, v2StarterPos.Y);
                int iOffsetPerFan = 170 / (iNumberOfSideFans - 1);
                int iThrowHeightsStart = 1600 + (int)v2PlayfieldOffset.Y;
                for (int i = 0; i < iNumberOfSideFans; i++)
                {
                    ushort iFanID = iRegularAttackIDPoolStart++;
                    CreateSideFan(iFanID, 1, new List<Vector2> { v2StarterPos, v2StarterPos, new Vector2(170 + v2PlayfieldOffset.X, iThrowHeightsStart), new Vector2(170 + v2PlayfieldOffset.X, iThrowHeightsStart), new Vector2(630 + v2PlayfieldOffset.X, iThrowHeightsStart) }, new List<int> { 30, 20, 60, 20, 120 });
                    iThrowHeightsStart += iOffsetPerFan;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                if (enCurrentAction == Action.TrailFanAttack_Startup)
                {
                    // Set directly instead of through ChangeAction, so the sub-action is kept and
                    // the idle state resumes at once with a fresh counter.
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                    int iPoints = 5;
                    Rectangle rt2Bounds = new Rectangle(171 + (int)v2PlayfieldOffset.X, 1577 + (int)v2PlayfieldOffset.Y, 457, 221);
                    var lv2Points = new List<Vector2>();
                    lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Top));
                    for (int i = 0; i < iPoints; i++)
                    {
                        if (i % 2 == 0)
                            lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                        else
                            lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                    }
                    CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                    lv2Points = new List<Vector2>();
                    lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Bottom));
                    for (int i = 0; i < iPoints; i++)
                    {
                        if (i % 2 == 0)
                            lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                        else
                            lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                    }
                    CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                    lv2Points = new List<Vector2>();
                    lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Bottom));
                    for (int i = 0; i < iPoints; i++)
                    {
                        if (i % 2 == 0)
                            lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Top));
                        else
                            lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Bottom));
                    }
                    CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                    lv2Points = new List<Vector2>();
                    lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Top));
                    for (int i = 0; i < iPoints; i++)
                    {
                        if (i % 2 == 0)
                            lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Bottom));
                        else
                            lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Top));
                    }
                    CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                    // Tier 1 starts its extra fans a quarter of the way along the edges: Height
                    // 221 * 0.25 is truncated to 55 and Width 457 * 0.25 to 114.
                    if (iSubState >= 1)//more frequent sides on a height 1/4 from top and bottom 
                    {
                        lv2Points = new List<Vector2>();
                        lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Top + (int)(rt2Bounds.Height * 0.25f)));
                        for (int i = 0; i < iPoints; i++)
                        {
                            if (i % 2 == 0)
                                lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                            else
                                lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                        }
                        CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                        lv2Points = new List<Vector2>();
                        lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Bottom - (int)(rt2Bounds.Height * 0.25f)));
                        for (int i = 0; i < iPoints; i++)
                        {
                            if (i % 2 == 0)
                                lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                            else
                                lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                        }
                        CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                        lv2Points = new List<Vector2>();
                        lv2Points.Add(new Vector2(rt2Bounds.Left + (int)(rt2Bounds.Width * 0.25f), rt2Bounds.Bottom));
                        for (int i = 0; i < iPoints; i++)
                        {
                            if (i % 2 == 0)
                                lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Top));
                            else
                                lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Bottom));
                        }
                        CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                        lv2Points = new List<Vector2>();
                        lv2Points.Add(new Vector2(rt2Bounds.Right - (int)(rt2Bounds.Width * 0.25f), rt2Bounds.Top));
                        for (int i = 0; i < iPoints; i++)
                        {
                            if (i % 2 == 0)
                                lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Bottom));
                            else
                                lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Top));
                        }
                        CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                    }
                    // Tier 2 starts its extra fans three quarters of the way along the edges (165
                    // and 342 pixels).
                    if (iSubState >= 2)//even more frequent sides on a height 0.5 from mid
                    {
                        lv2Points = new List<Vector2>();
                        lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Top + (int)(rt2Bounds.Height * 0.75f)));
                        for (int i = 0; i < iPoints; i++)
                        {
                            if (i % 2 == 0)
                                lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                            else
                                lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                        }
                        CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                        lv2Points = new List<Vector2>();
                        lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Bottom - (int)(rt2Bounds.Height * 0.75f)));
                        for (int i = 0; i < iPoints; i++)
                        {
                            if (i % 2 == 0)
                                lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                            else
                                lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                        }
                        CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                        lv2Points = new List<Vector2>();
                        lv2Points.Add(new Vector2(rt2Bounds.Left + (int)(rt2Bounds.Width * 0.75f), rt2Bounds.Bottom));
                        for (int i = 0; i < iPoints; i++)
                        {
                            if (i % 2 == 0)
                                lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Top));
                            else
                                lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Bottom));
                        }
                        CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                        lv2Points = new List<Vector2>();
                        lv2Points.Add(new Vector2(rt2Bounds.Right - (int)(rt2Bounds.Width * 0.75f), rt2Bounds.Top));
                        for (int i = 0; i < iPoints; i++)
                        {
                            if (i % 2 == 0)
                                lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Bottom));
                            else
                                lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Top));
                        }
                        CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                    }
                    // Tier 3 starts its extra fans halfway along the edges (110 and 228 pixels).
                    if (iSubState >= 3)//even more frequent sides on a height 0.5 from mid
                    {
                        lv2Points = new List<Vector2>();
                        lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Top + (int)(rt2Bounds.Height * 0.5f)));
                        for (int i = 0; i < iPoints; i++)
                        {
                            if (i % 2 == 0)
                                lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                            else
                                lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                        }
                        CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                        lv2Points = new List<Vector2>();
                        lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Bottom - (int)(rt2Bounds.Height * 0.5f)));
                        for (int i = 0; i < iPoints; i++)
                        {
                            if (i % 2 == 0)
                                lv2Points.Add(new Vector2(rt2Bounds.Left, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                            else
                                lv2Points.Add(new Vector2(rt2Bounds.Right, rt2Bounds.Top + randSpecialAttack.Next(rt2Bounds.Height)));
                        }
                        CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                        lv2Points = new List<Vector2>();
                        lv2Points.Add(new Vector2(rt2Bounds.Left + (int)(rt2Bounds.Width * 0.5f), rt2Bounds.Bottom));
                        for (int i = 0; i < iPoints; i++)
                        {
                            if (i % 2 == 0)
                                lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Top));
                            else
                                lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Bottom));
                        }
                        CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                        lv2Points = new List<Vector2>();
                        lv2Points.Add(new Vector2(rt2Bounds.Right - (int)(rt2Bounds.Width * 0.5f), rt2Bounds.Top));
                        for (int i = 0; i < iPoints; i++)
                        {
                            if (i % 2 == 0)
                                lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Bottom));
                            else
                                lv2Points.Add(new Vector2(rt2Bounds.Left + randSpecialAttack.Next(rt2Bounds.Width), rt2Bounds.Top));
                        }
                        CreateTrailFan(iSideSpawnFiestaIDPoolStart++, 0, lv2Points);
                    }
                }
                else if (sSubAction == "homingshit")
                {
                    iHomingSideFansCounter = 0;
                    iHomingSideFansState = 1;
                    lxKindaHomingFans.Add(CreateHomingFan(iRegularAttackIDPoolStart++, 0, new Vector2(530, 1585) + v2PlayfieldOffset));
                    lxKindaHomingFans.Add(CreateHomingFan(iRegularAttackIDPoolStart++, 0, new Vector2(530, 1742) + v2PlayfieldOffset));
                    lxKindaHomingFans.Add(CreateHomingFan(iRegularAttackIDPoolStart++, 1, new Vector2(261, 1585) + v2PlayfieldOffset));
                    lxKindaHomingFans.Add(CreateHomingFan(iRegularAttackIDPoolStart++, 1, new Vector2(261, 1742) + v2PlayfieldOffset));
                    if (iSubState >= 1)
                    {
                        lxKindaHomingFans.Add(CreateHomingFan(iRegularAttackIDPoolStart++, 0, new Vector2(578, 1614) + v2PlayfieldOffset));
                        lxKindaHomingFans.Add(CreateHomingFan(iRegularAttackIDPoolStart++, 0, new Vector2(578, 1709) + v2PlayfieldOffset));
                        lxKindaHomingFans.Add(CreateHomingFan(iRegularAttackIDPoolStart++, 1, new Vector2(227, 1709) + v2PlayfieldOffset));
                        lxKindaHomingFans.Add(CreateHomingFan(iRegularAttackIDPoolStart++, 1, new Vector2(227, 1614) + v2PlayfieldOffset));

                    }
                }
                else if (sSubAction == "sidefans")
                {
                    Vector2 v2StarterPos = xOwner.xTransform.v2Pos + new Vector2(38, -42);
                    v2StarterPos = new Vector2(630 + v2PlayfieldOffset.X, v2StarterPos.Y);
                    int iOffsetPerFan = 170 / (iNumberOfSideFans - 1);
                    int iThrowHeightsStart = 1600 + (int)v2PlayfieldOffset.Y;
                    for (int i = 0; i < iNumberOfSideFans / 2; i++)
                    {
                        ushort iFanID = iRegularAttackIDPoolStart++;
                        CreateSideFan(iFanID, 0, new List<Vector2> { v2StarterPos, v2StarterPos, new Vector2(630 + v2PlayfieldOffset.X, iThrowHeightsStart), new Vector2(630 + v2PlayfieldOffset.X, iThrowHeightsStart), new Vector2(170 + v2PlayfieldOffset.X, iThrowHeightsStart) }, new List<int> { 25, 20, 60, 30, 120 });
                        iThrowHeightsStart += iOffsetPerFan * 2;
                    }
                    v2StarterPos = xOwner.xTransform.v2Pos + new Vector2(-38, -42);
                    v2StarterPos = new Vector2(170 + v2PlayfieldOffset.X, v2StarterPos.Y);
                    iOffsetPerFan = 170 / (iNumberOfSideFans - 1);
                    iThrowHeightsStart = 1600 + (int)v2PlayfieldOffset.Y + iOffsetPerFan;
                    for (int i = 0; i < iNumberOfSideFans / 2; i++)
                    {
                        ushort iFanID = iRegularAttackIDPoolStart++;
                        CreateSideFan(iFanID, 1, new List<Vector2> { v2StarterPos, v2StarterPos, new Vector2(170 + v2PlayfieldOffset.X, iThrowHeightsStart), new Vector2(170 + v2PlayfieldOffset.X, iThrowHeightsStart), new Vector2(630 + v2PlayfieldOffset.X, iThrowHeightsStart) }, new List<int> { 25, 20, 60, 30, 120 });
                        iThrowHeightsStart += iOffsetPerFan * 2;
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                if (enCurrentAction == Action.SideSpawnFiesta_Startup)
                {
                    enCurrentAction = Action.SideSpawnFiesta;
                }
                else if (enCurrentAction == Action.PendulumAttack_Startup)
                {
                    fPendulumSpeed = 0;
                    enCurrentAction = Action.PendulumAttack;
                    // Passive orbit fans are removed first, so lxActiveOrbitFans holds only the
                    // pendulum chain whose indices UpdateInStasis uses.
                    DestroyAllOrbitingFans();
                    int liMaxAmountOfFans = 15;
                    for (int i = 0; i < liMaxAmountOfFans; i++)
                    {
                        _EnemySpells_OrbitFans x = CreateOrbitFan(1, 0, 0, 6, 35 + 20 * i, iSideSpawnFiestaIDPoolStart++);
                        x.xOrbitTransform = new TransformComponent(xOwner.xTransform.v2Pos - new Vector2(0, 41));
                        x.fCurDistance = 35;
                        x.iTrailSpawnInterval = 4;
                    }
                }
                iCounter = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 6)
            {
                if (enCurrentAction == Action.SideSpawnFiesta_Startup)
                {
                    enCurrentAction = Action.SideSpawnFiesta;
                }
                else if (enCurrentAction == Action.PendulumAttack_Startup)
                {
                    fPendulumSpeed = 0;
                    enCurrentAction = Action.PendulumAttack;
                    DestroyAllOrbitingFans();
                    int liMaxAmountOfFans = 15;
                    for (int i = 0; i < liMaxAmountOfFans; i++)
                    {
                        _EnemySpells_OrbitFans x = CreateOrbitFan(1, MathHelper.Pi, 0, 6, 35 + 20 * i, iSideSpawnFiestaIDPoolStart++);
                        x.xOrbitTransform = new TransformComponent(xOwner.xTransform.v2Pos - new Vector2(0, 41));
                        x.fCurDistance = 35;
                        x.iTrailSpawnInterval = 4;
                    }
                }
                iCounter = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 7)
            {
                if (enCurrentAction == Action.SideSpawnFiesta_Startup)
                {
                    enCurrentAction = Action.SideSpawnFiesta;
                }
                else if (enCurrentAction == Action.PendulumAttack_Startup)
                {
                    fPendulumSpeed = 0;
                    enCurrentAction = Action.PendulumAttack;
                    DestroyAllOrbitingFans();
                    int liMaxAmountOfFans = 15;
                    for (int i = 0; i < liMaxAmountOfFans; i++)
                    {
                        _EnemySpells_OrbitFans x = CreateOrbitFan(1, 0, 0, 6, 35 + 20 * i, iSideSpawnFiestaIDPoolStart++);
                        x.xOrbitTransform = new TransformComponent(xOwner.xTransform.v2Pos - new Vector2(0, 41));
                        x.fCurDistance = 35;
                        x.iTrailSpawnInterval = 4;
                    }
                    // The second chain is routed into lxExtraPendulumFans through the override and
                    // turns the opposite way.
                    _OrbitFansAutoAddOverride = lxExtraPendulumFans;
                    for (int i = 0; i < liMaxAmountOfFans; i++)
                    {
                        _EnemySpells_OrbitFans x = CreateOrbitFan(-1, MathHelper.Pi, 0, 6, 35 + 20 * i, iSideSpawnFiestaIDPoolStart++);
                        x.xOrbitTransform = new TransformComponent(xOwner.xTransform.v2Pos - new Vector2(0, 41));
                        x.fCurDistance = 35;
                        x.iTrailSpawnInterval = 4;
                    }
                    _OrbitFansAutoAddOverride = null;
                }
                iCounter = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 8)
            {
                if (!bEndLoopingThrow)
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.iActiveAnimation, SoG.Animation.CancelOptions.RestartIfPlaying);
                else//its looping the throw pose, gotta abort now
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.iActiveAnimation + 1));
                    bEndLoopingThrow = false;
                }
            }//Animation Event 8 - End
        }
        /// <summary>
        /// Starts the side-spawn attack: variant 0, 1 or 2 selects the side, with animation 10, 13
        /// or 16. The host reserves 60 IDs, or 120 for both sides, enough for 50 spawn ticks per
        /// side. The seed and pool start are sent as instruction 7, so clients reseed and number
        /// their fans the same way.
        /// </summary>
        public void EnterSideSpawnFiesta(int iRandSeed = -1,int iVariant=0,int iSpawnFrequency=12)
        {
            ApplyMirrorPlayfield();
            //prepare some stuffs and start the animation
            iSideSpawnCounter = 0;
            ushort iSpawnIDCap = 60;
            ushort iAnimation = 10;
            if (iVariant == 0)
            {
                sSubAction = "Right";
            }
            else if(iVariant == 1)
            {
                sSubAction = "Left";
                iAnimation = 13;
            }else if (iVariant == 2)
            {
                sSubAction = "Double";
                iAnimation = 16;
                iSpawnIDCap *= 2;
            }
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                if (iRandSeed == -1)
                    iRandSeed = SoG.CAS.RandomInLogic.Next(1000000);
                iSideSpawnFiestaIDPoolStart = SoG.ISpellInstance.iIDPool;
                //write down the amount required for this attack so the server can sync their inventory to ensure there is enough space for the fans
                SoG.ISpellInstance.iIDPool += iSpawnIDCap;
            }
            randSpecialAttack = new Random(iRandSeed);
            enCurrentAction = Action.SideSpawnFiesta_Startup;
            iCounter = 0;
            iSideSpawnFiestaFrequency = iSpawnFrequency;
            xOwner.xRenderComponent.SwitchAnimation(iAnimation);
            SendClientInstruction(7, iRandSeed, iSideSpawnFiestaIDPoolStart, iVariant, iSpawnFrequency);
        }
        /// <summary>
        /// Starts the pendulum attack. NextActionFromPattern passes its side choice as the second
        /// argument and its speed tier as the third. The host reserves 100 IDs even though the
        /// chains use 15 or 30. iSpawnIDCap ends up holding the animation index: 10 for right, 13
        /// for left and 16 for double.
        /// </summary>
        public void EnterPendulumAttack(int iRandSeed = -1, int iVariant = 0, int iSubVariant = 0)
        {
            iSideSpawnCounter = 0;
            iSubState = iSubVariant;
            ushort iSpawnIDCap = 10;
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                if (iRandSeed == -1)
                    iRandSeed = SoG.CAS.RandomInLogic.Next(1000000);
                iSideSpawnFiestaIDPoolStart = SoG.ISpellInstance.iIDPool;
                //write down the amount required for this attack so the server can sync their inventory to ensure there is enough space for the fans
                SoG.ISpellInstance.iIDPool += 100;//just over incase of curious developers biggering the amount
            }
            randSpecialAttack = new Random(iRandSeed);
            enCurrentAction = Action.PendulumAttack_Startup;
            iCounter = 0;
            if (iVariant == 0)
            {
                sSubAction = "Right";
            }
            else if (iVariant == 1)
            {
                sSubAction = "Left";
                iSpawnIDCap = 13;
            }
            else if (iVariant == 2)
            {
                sSubAction = "Double";
                iSpawnIDCap = 16;
            }
            xOwner.xRenderComponent.SwitchAnimation(iSpawnIDCap);
            SendClientInstruction(8, iRandSeed, iSideSpawnFiestaIDPoolStart, iVariant, iSubVariant);
        }
        /// <summary>
        /// Starts the trail attack on animation 2 and reserves (variant + 1) * 4 IDs, from 4 at
        /// variant 0 up to 16 at variant 3, matching the count that event 4 creates for that
        /// sub-state.
        /// </summary>
        public void ThrowTrailFans(int iRandSeed = -1, int iVariant = 0)
        {
            iSideSpawnCounter = 0;
            ushort iAnimation = 2;
            ushort iSpawnIDCap = (ushort)((iVariant + 1) * 4);
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                if (iRandSeed == -1)
                    iRandSeed = SoG.CAS.RandomInLogic.Next(1000000);
                iSideSpawnFiestaIDPoolStart = SoG.ISpellInstance.iIDPool;
                //write down the amount required for this attack so the server can sync their inventory to ensure there is enough space for the fans
                SoG.ISpellInstance.iIDPool += iSpawnIDCap;
            }
            randSpecialAttack = new Random(iRandSeed);
            enCurrentAction = Action.TrailFanAttack_Startup;
            iCounter = 0;
            iSubState = iVariant;
            xOwner.xRenderComponent.SwitchAnimation(iAnimation);
            SendClientInstruction(9, iRandSeed, iSideSpawnFiestaIDPoolStart, iVariant);
        }
        /// <summary>
        /// Sends fans iStartIndex to iEndIndex - 1 toward the position, stopping at the list end,
        /// so a range past the available fans only moves those that exist. Only the host forwards
        /// the call, as instruction 5.
        /// </summary>
        public void HomingFansHomeIn(Vector2 v2Pos,int iStartIndex=0,int iEndIndex=4)
        {
            for (int i = iStartIndex; i < iEndIndex && i < lxKindaHomingFans.Count; i++)
            {
                lxKindaHomingFans[i].SetNewTarget(v2Pos, 50);
                lxKindaHomingFans[i].bFastStop = false;
            }
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                SendClientInstruction(5, v2Pos.X, v2Pos.Y, iStartIndex, iEndIndex);
        }
        /// <summary>
        /// The new target is sent as instruction 12 whenever this runs; clients apply it through
        /// InstructionsFromServer.
        /// </summary>
        public void MoveToTarget(Vector2 v2Pos)
        {
            v2CurrentTarget = v2Pos;
            SendClientInstruction(12, v2Pos.X, v2Pos.Y);
        }
        /// <summary>
        /// Resetting the state stops the homing cycle in OnUpdate before the fans are flagged and
        /// the list emptied.
        /// </summary>
        public void DestroyHomingFans()
        {
            iHomingSideFansState = 0;
            iHomingSideFansCounter = 0;
            foreach (var x in lxKindaHomingFans)
                x.iDestroyCounter = 1;
            lxKindaHomingFans.Clear();
            SendClientInstruction(11);
        }
        /// <summary>
        /// A ground seal attached to the player's transform marks who will be targeted; its virtual
        /// height of -100 keeps it below other sprites. Clients receive only the player number and
        /// look the view up by it.
        /// </summary>
        public void PingPlayerForHoming(SoG.PlayerView xView)
        {
            xHomingTargetView = xView;
            TempleGuardian_GroundSeal x = (TempleGuardian_GroundSeal)SoG.Program.game._EntityMaster_AddWatcher(new TempleGuardian_GroundSeal(Vector2.Zero, 40), true);
            x.xSealEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, 0);
            x.xSealEffect.xRenderComponent.xTransform = xHomingTargetView.xEntity.xTransform;
            x.xSealEffect.xRenderComponent.fVirtualHeight = -100f;
            SoG.Program.game.xSoundSystem.PlayCue("Priestess_GroundSigilAppear", x.xSealEffect.xRenderComponent.xTransform);
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                SendClientInstruction(4, xHomingTargetView.xEntity.byPlayerNumberOnServer);
            }
        }
        /// <summary>
        /// With no amount given, 2 fans are spawned, one more at difficulty above 1 and one more
        /// below 60% HP, so 2 to 4. They are spread evenly from -Pi: 3 fans sit at -Pi, -Pi/3 and
        /// Pi/3. Hits are unregistered at spawn and come back at frame 60 through
        /// iRegisterAttackPhaseAt.
        /// </summary>
        public void SpawnThePassiveOrbits(int iAmount = -1)
        {
            if (iAmount == -1)
            {
                iAmount = 2;
                if (SoG.CAS.DifficultySetting > 1)
                    iAmount++;
                if (xOwner.xBaseStats.HPAsPercentage < 0.6f)
                    iAmount++;
            }
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                iRegularOrbitIDPoolStart = SoG.ISpellInstance.iIDPool;
                SendClientInstruction(1, iRegularOrbitIDPoolStart, iAmount);
                SoG.ISpellInstance.iIDPool += (ushort)iAmount;
            }
            for (int i = 0; i < iAmount; i++)
            {
                float fRot = ((MathHelper.Pi * 2) / (iAmount)) * i;
                _EnemySpells_OrbitFans x = CreateOrbitFan(1, -MathHelper.Pi + fRot, 0.03f, 1f, 65, (iRegularOrbitIDPoolStart++));
                x.iDelayToCover = (int)(SoG.CAS.ClientDelayInFrames * 0.8f);
                x.iRegisterAttackPhaseAt = 60;
                if (x.xAttackPhasePlayer != null)
                    x.xAttackPhasePlayer.UnregisterCurrent();
            }
        }
        /// <summary>
        /// Starts special attack variant 1 to 4 on animation 3. The ring itself appears later on
        /// animation event 1. The pool start and seed are sent before the host advances the pool,
        /// and the host reserves 50 IDs plus 650 + 100 * strength more for variant 1 and 150 more
        /// for variant 4, so strength 2 of variant 1 takes 900.
        /// </summary>
        public void StartSpecialAttack(int iVariant,int iSubVariant=0,int iRandomSeed=-1)
        {
            xOwner.xRenderComponent.SwitchAnimation(3);
            enCurrentAction = Action.SpecialAttack;
            iCounter = 0;
            iSubState = 0;
            sSubAction = "variant" + iVariant;
            iSpecialAttackStrength = iSubVariant;
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                if(iRandomSeed==-1)
                    iRandomSeed= SoG.CAS.RandomInLogic.Next(1000000);
            }
            randSpecialAttack = new Random(iRandomSeed);
            // Passive orbit fans are removed so the special ring is the only content of
            // lxActiveOrbitFans.
            DestroyAllOrbitingFans();
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                iSpecialAttackIDPoolStart = SoG.ISpellInstance.iIDPool;
                SendClientInstruction(2, iVariant, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, iSpecialAttackIDPoolStart, iSubVariant, iRandomSeed);
                SoG.ISpellInstance.iIDPool += 50; //try to preallocate enough IDs to send to clients
                if (iVariant == 1)//extra sparks :)
                    SoG.ISpellInstance.iIDPool += (ushort)(150 + 100 * iSpecialAttackStrength + 500);
                if(iVariant==4)//extra sparks :)
                    SoG.ISpellInstance.iIDPool += 150;
            }
        }
        /// <summary>
        /// Variants: 0 throws right on animation 1, 1 throws left on animation 6, 2 spawns homing
        /// fans and 3 throws from both sides, both on animation 2. The sub-variant adds fans: 3 +
        /// sub per side. Variant 2 reserves 10 IDs, enough for its 4 or 8 fans.
        /// </summary>
        public void DoRegularAttack(int iVariant, int iSubVariant = 0)
        {
            ushort iSpawnCount = 0;
            if (iVariant == 0)//fans fire off to the right
            {
                xOwner.xRenderComponent.SwitchAnimation(1);
                iNumberOfSideFans = (ushort)(3 + iSubVariant);
                iSpawnCount = iNumberOfSideFans;
            }
            else if (iVariant == 1)//fans fire off to the left
            {
                xOwner.xRenderComponent.SwitchAnimation(6);
                iNumberOfSideFans = (ushort)(3 + iSubVariant);
                iSpawnCount = iNumberOfSideFans;
            }
            else if (iVariant == 2)//homing fans
            {
                xOwner.xRenderComponent.SwitchAnimation(2);
                iSpawnCount = 10;
                sSubAction = "homingshit";
                iSubState = iSubVariant;
            }
            else if (iVariant == 3)//sides
            {
                xOwner.xRenderComponent.SwitchAnimation(2);
                iNumberOfSideFans = (ushort)((3 + iSubVariant) * 2);
                iSpawnCount = iNumberOfSideFans;
                sSubAction = "sidefans";
            }
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                iRegularAttackIDPoolStart = SoG.ISpellInstance.iIDPool;
                SoG.ISpellInstance.iIDPool += iSpawnCount; //try to preallocate enough IDs to send to clients
                SendClientInstruction(3, iRegularAttackIDPoolStart, iVariant, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, iSubVariant);
            }
        }
        /// <summary>
        /// Only lxActiveOrbitFans is emptied; the extra pendulum, variant 2 and variant 4 lists are
        /// handled by their own code.
        /// </summary>
        public void DestroyAllOrbitingFans()
        {
            for (int i = 0; i < lxActiveOrbitFans.Count; i++)
            {
                lxActiveOrbitFans[i].iDestroyCounter = 1;
            }
            lxActiveOrbitFans.Clear();
        }
        /// <summary>
        /// Visible second-chain fans get the normal destroy countdown; fans shrunk to 0.1 or below
        /// are unregistered and removed at once. The boss returns to idle with a cleared
        /// sub-action.
        /// </summary>
        public void EndPendulumAttack()
        {
            DestroyAllOrbitingFans();
            for (int i = 0; i < lxExtraPendulumFans.Count; i++)
            {
                if (lxExtraPendulumFans[i].xRenderComponent.fScale > 0.1f)
                    lxExtraPendulumFans[i].iDestroyCounter = 1;
                else
                {
                    if (lxExtraPendulumFans[i].xAttackPhasePlayer != null)
                        lxExtraPendulumFans[i].xAttackPhasePlayer.UnregisterCurrent();
                    lxExtraPendulumFans[i].bToBeDestroyed = true;
                }
            }
            lxExtraPendulumFans.Clear();
            iCounter = 0;
            sSubAction = "";
            enCurrentAction = Action.Chillin;
        }
        //creation
        public _EnemySpells_BendingSideFans CreateBendingSideFan(int iDir,float fTargetY,ushort iSpellID)
        {
            // Right-hand fans (direction 1) spawn at (20, -42) from the boss, turn at x 630 and
            // are destroyed at x 150; left-hand fans mirror this with 160 and 610. Both x values
            // are shifted by the playfield offset.
            Vector2 v2PosOffset = new Vector2(20f, -42);
            if (iDir == -1)
                v2PosOffset.X *= -1;
            var xFan = (_EnemySpells_BendingSideFans)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellID, SoG.SpellCodex.SpellTypes._EnemySkill_TempleGuardian_BendingFan, xOwner, xOwner.xTransform.v2Pos + v2PosOffset, false);
            xFan.xSpellOwner = xOwner;
            xFan.iByteDir = iDir;
            xFan.fTargetY = fTargetY;
            if(iDir==1)
            {
                xFan.fTurnAtX = 630;
                xFan.fDestroyOnX = 150;
            }
            else
            {
                xFan.fTurnAtX = 160;
                xFan.fDestroyOnX = 610;
            }
            xFan.fTurnAtX += v2PlayfieldOffset.X;
            xFan.fDestroyOnX += v2PlayfieldOffset.X;
            // Hit settings shared by all Create methods: collider layer bit 1, hits players and
            // neutrals, damage equal to the boss's ATK, neutral physical attack that crushes any
            // guard including a perfect guard.
            xFan.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xFan.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
            xFan.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
            xFan.xAttackPhasePlayer.xStats.fKnockBack = 30;
            xFan.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xFan.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllIncludingPerfectGuard;
            xFan.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
            xFan.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;
            xFan.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xFan.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            return xFan;
        }
        /// <summary>
        /// Fans start at the orbit centre and share xOrbitTransform by reference, so they move with
        /// the boss unless a caller gives them their own transform. iDestroyAt is set to
        /// 1000000000; the methods above end these fans through iDestroyCounter.
        /// </summary>
        public _EnemySpells_OrbitFans CreateOrbitFan(int iRotDir,float fRotStart, float fRotVelocity, float fDistanceVelocity, float fMaximumDistance,ushort iSpellID)
        {
            var xFan = (_EnemySpells_OrbitFans)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellID, SoG.SpellCodex.SpellTypes._EnemySkill_TempleGuardian_MainOrbitFan, xOwner, xOrbitTransform.v2Pos, false);
            xFan.xSpellOwner = xOwner;
            xFan.fCurRot = fRotStart;
            xFan.iRotDir = iRotDir;
            xFan.fRotSpeed = fRotVelocity;
            xFan.fDistanceSpeed = fDistanceVelocity;
            xFan.xOrbitTransform = xOrbitTransform;
            xFan.fMaximumAllowedDistance = fMaximumDistance;
            xFan.iDestroyAt = 1000000000;
            //attack properties
            xFan.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xFan.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
            xFan.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
            xFan.xAttackPhasePlayer.xStats.fKnockBack = 10;
            xFan.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xFan.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllIncludingPerfectGuard;
            xFan.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
            xFan.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;
            xFan.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xFan.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            if (_OrbitFansAutoAddOverride == null)
                lxActiveOrbitFans.Add(xFan);
            else
                _OrbitFansAutoAddOverride.Add(xFan);
            return xFan;
        }
        /// <summary>
        /// Unlike CreateOrbitFan, the fan starts at its full distance, gets a 30 by 14 box collider
        /// turned to its start angle and registered with the collision master, knocks back at 30
        /// with a very short stun, and always goes into lxActiveOrbitFans regardless of the
        /// override.
        /// </summary>
        public _EnemySpells_OrbitFans CreateSpecialOrbitFan(int iRotDir, float fRotStart, float fRotVelocity, float fDistanceVelocity, float fMaximumDistance,ushort iSpellID)//has collider
        {
            var xFan = (_EnemySpells_OrbitFans)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellID, SoG.SpellCodex.SpellTypes._EnemySkill_TempleGuardian_MainOrbitFan, xOwner, xOrbitTransform.v2Pos, false);
            xFan.xSpellOwner = xOwner;
            xFan.fCurRot = fRotStart;
            xFan.iRotDir = iRotDir;
            xFan.fRotSpeed = fRotVelocity;
            xFan.fDistanceSpeed = fDistanceVelocity;
            xFan.xOrbitTransform = xOrbitTransform;
            xFan.fMaximumAllowedDistance = fMaximumDistance;
            xFan.iTrailSpawnInterval = 4;
            xFan.bIsSpecialFan = true;
            xFan.fCurDistance = fMaximumDistance;
            xFan.colCollider = new SoG.BoxCollider(30, 14, fRotStart, Vector2.Zero, xFan.xTransform, 10000, xFan);
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(xFan.colCollider);
            xFan.colCollider.bIgnoreHeavyColliders = true;
            xFan.iDestroyAt = 1000000000;
            //attack properties
            xFan.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xFan.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
            xFan.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
            xFan.xAttackPhasePlayer.xStats.fKnockBack = 30;
            xFan.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xFan.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllIncludingPerfectGuard;
            xFan.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
            xFan.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;
            xFan.xAttackPhasePlayer.xStats.bSuperShortStunTime = true;
            xFan.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xFan.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            lxActiveOrbitFans.Add(xFan);
            return xFan;
        }
        /// <summary>
        /// Waypoints and timings pair up by index, one leg per entry. The fan spawns 38 pixels to
        /// the right of the boss, or to the left when iThrowSide is 1.
        /// </summary>
        public _EnemySpells_SideFans CreateSideFan(ushort iSpellID,int iThrowSide,List<Vector2> lv2Pos,List<int> liTimings)
        {
            Vector2 v2EntityOffset = new Vector2(38,-42);
            if (iThrowSide == 1)
                v2EntityOffset.X *= -1;
            var xFan = (_EnemySpells_SideFans)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellID, SoG.SpellCodex.SpellTypes._EnemySkill_TempleGuardian_SideFan, xOwner, xOwner.xTransform.v2Pos + v2EntityOffset, false);
            xFan.xSpellOwner = xOwner;
            xFan.lv2TargetPos = lv2Pos;
            xFan.liTimeInEachTravel = liTimings;
            //attack properties
            xFan.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xFan.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
            xFan.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
            xFan.xAttackPhasePlayer.xStats.fKnockBack = 10;
            xFan.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xFan.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllIncludingPerfectGuard;
            xFan.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
            xFan.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;
            xFan.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xFan.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            return xFan;
        }
        /// <summary>
        /// Trail fans wait 30 frames at each point and show their trail after 15. The virtual
        /// height is set to 1000 after the usual addition, so they draw above the boss. Each is
        /// recorded in lxTrailFans for the idle state's wait.
        /// </summary>
        public _EnemySpells_LightSpeedFans CreateTrailFan(ushort iSpellID, int iThrowSide, List<Vector2> lv2Pos)
        {
            Vector2 v2EntityOffset = new Vector2(38, -42);
            if (iThrowSide == 1)
                v2EntityOffset.X *= -1;
            var xFan = (_EnemySpells_LightSpeedFans)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellID, SoG.SpellCodex.SpellTypes._EnemySkill_TempleGuardian_LightspeedFan, xOwner, xOwner.xTransform.v2Pos + v2EntityOffset, false);
            xFan.xSpellOwner = xOwner;
            xFan.lv2TargetPos = lv2Pos;
            //attack properties
            xFan.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xFan.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
            xFan.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
            xFan.xAttackPhasePlayer.xStats.fKnockBack = 10;
            xFan.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xFan.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllIncludingPerfectGuard;
            xFan.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
            xFan.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;
            xFan.iStandardWait = 30;
            xFan.iWaitBeforeTrailAppears = 15;
            xFan.iStandardWaitChange = 0;
            xFan.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xFan.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            xFan.xRenderComponent.fVirtualHeight = 1000;
            lxTrailFans.Add(xFan);
            return xFan;
        }
        /// <summary>
        /// The render component is moved from the sorted layer to the above-sorted layer, so homing
        /// fans draw over the scene.
        /// </summary>
        public _EnemySpells_HomingFans CreateHomingFan(ushort iSpellID, int iThrowSide, Vector2 v2StartTarget)
        {
            Vector2 v2EntityOffset = new Vector2(38, -42);
            if (iThrowSide == 1)
                v2EntityOffset.X *= -1;
            var xFan = (_EnemySpells_HomingFans)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellID, SoG.SpellCodex.SpellTypes._EnemySkill_TempleGuardian_HomingFan, xOwner, xOwner.xTransform.v2Pos + v2EntityOffset, false);
            xFan.xSpellOwner = xOwner;
            xFan.v2WannaGoHere = v2StartTarget;
            //attack properties
            xFan.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xFan.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
            xFan.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
            xFan.xAttackPhasePlayer.xStats.fKnockBack = 10;
            xFan.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xFan.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllIncludingPerfectGuard;
            xFan.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
            xFan.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;
            xFan.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xFan.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            xFan.xRenderComponent.Unregister();
            SoG.Program.game.xRenderMaster.RegisterAboveSorted(xFan.xRenderComponent);
            return xFan;
        }
        //handling of patterns
        public void NextActionFromPattern(Pattern enPattern)
        {
            float fHPPercent = xOwner.xBaseStats.HPAsPercentage;
            if (enPattern == Pattern.DoublePendulum)
            {
                // The double pendulum uses tier 2, or 4 at difficulty above 1, giving an
                // acceleration of 0.0005 or 0.0007 per frame.
                int iNeededSpeed = 2;
                if (SoG.CAS.DifficultySetting > 1)
                {
                    iNeededSpeed += 2;
                }
                int iSubVariant = 2;//double pendulums, left+right
                int iVariant = iNeededSpeed;
                EnterPendulumAttack(-1, iSubVariant, iVariant);
            }
            else if (enPattern == Pattern.HomingFans_Hard)
            {
                int iSubV;
                if (SoG.CAS.DifficultySetting <= 1)
                {
                    iSubV = 1;
                    DoRegularAttack(2, iSubV);
                    return;
                }
                iSubV = 2;
                DoRegularAttack(2, iSubV);
            }
            else if (enPattern == Pattern.HomingFans_Medium)
            {
                int iSubV;
                if (SoG.CAS.DifficultySetting <= 1)
                {
                    iSubV = 0;
                    DoRegularAttack(2, iSubV);
                    return;
                }
                iSubV = 1;
                DoRegularAttack(2, iSubV);
            }
            else if (enPattern == Pattern.Pendulum_Easy)
            {
                int iNeededSpeed, iSubVariant;
                if (SoG.CAS.DifficultySetting <= 1)
                {
                    iSubVariant = 0;
                    iNeededSpeed = 0;//slow spinning 
                    EnterPendulumAttack(-1, iSubVariant, iNeededSpeed);
                    return;
                }
                iSubVariant = 0;
                iNeededSpeed = 2;//fastas spinning pendulum
                EnterPendulumAttack(-1, iSubVariant, iNeededSpeed);
            }



            else if (enPattern == Pattern.Pendulum_Hard)
            {
                int iNeededSpeed, iSubVariant;
                if (SoG.CAS.DifficultySetting <= 1)
                {
                    iSubVariant = 0;
                    iNeededSpeed = 2;//fast spinning pendulum
                    EnterPendulumAttack(-1, iSubVariant, iNeededSpeed);
                    return;
                }
                iSubVariant = 0;
                iNeededSpeed = 3;//fastar spinning pendulum
                EnterPendulumAttack(-1, iSubVariant, iNeededSpeed);
            }
            else if (enPattern == Pattern.SideFanDouble_Easy)
            {
                if (SoG.CAS.DifficultySetting <= 1)
                {
                    DoRegularAttack(3, 0);
                    return;
                }
                DoRegularAttack(3, 1);
            }
            else if (enPattern == Pattern.SideFanDouble_Hard)
            {
                if (SoG.CAS.DifficultySetting <= 1)
                {
                    DoRegularAttack(3, 1);
                    return;
                }
                DoRegularAttack(3, 2);
            }
            else if (enPattern == Pattern.SideFanLeft_Easy)
            {
                if (SoG.CAS.DifficultySetting <= 1)
                {
                    DoRegularAttack(1, 0);
                    return;
                }
                DoRegularAttack(1, 2);
            }
            else if (enPattern == Pattern.SideFanLeft_Hard)
            {
                if (SoG.CAS.DifficultySetting <= 1)
                {
                    DoRegularAttack(1, 1);
                    return;
                }
                DoRegularAttack(1, 3);
            }
            else if (enPattern == Pattern.SideFanRight_Easy)
            {
                if (SoG.CAS.DifficultySetting <= 1)
                {
                    DoRegularAttack(0, 0);
                    return;
                }
                DoRegularAttack(0, 2);
            }
            else if (enPattern == Pattern.SideFanRight_Hard)
            {
                if (SoG.CAS.DifficultySetting <= 1)
                {
                    DoRegularAttack(0, 1);
                    return;
                }
                DoRegularAttack(0, 3);
            }
            else if (enPattern == Pattern.SideSpawnFiesta_Double)
            {
                return;
            }
            else if (enPattern == Pattern.SideSpawnFiesta_Easy)
            {
                int iEasy = SoG.CAS.RandomInLogic.Next(2);
                int iVariant = 18;//yes
                if (SoG.CAS.DifficultySetting > 1)
                    iVariant = 12;
                EnterSideSpawnFiesta(-1, iEasy, iVariant);
            }
            else if (enPattern == Pattern.SideSpawnFiesta_Medium)
            {
                int iEasy = SoG.CAS.RandomInLogic.Next(2);
                int iVariant = 14;//yes
                if (SoG.CAS.DifficultySetting > 1)
                    iVariant = 9;
                EnterSideSpawnFiesta(-1, iEasy, iVariant);
            }
            else if (enPattern == Pattern.SpecialAttack_Variant1)
            {

                int iSpecialAttackAppendage = 0;
                if (SoG.CAS.DifficultySetting > 1)
                    iSpecialAttackAppendage++;
                if (fHPPercent <= 0.6f)
                    iSpecialAttackAppendage++;
                StartSpecialAttack(1, iSpecialAttackAppendage);
            }
            else if (enPattern == Pattern.SpecialAttack_Variant2)
            {
                int iSpecialAttackAppendage = 0;
                if (SoG.CAS.DifficultySetting > 1)
                    iSpecialAttackAppendage++;
                if (fHPPercent <= 0.6f)
                    iSpecialAttackAppendage++;
                StartSpecialAttack(2, iSpecialAttackAppendage);
            }
            else if (enPattern == Pattern.SpecialAttack_Variant3)
            {
                int iSpecialAttackAppendage = 0;
                if (SoG.CAS.DifficultySetting > 1)
                    iSpecialAttackAppendage++;
                if (fHPPercent <= 0.6f)
                    iSpecialAttackAppendage++;
                StartSpecialAttack(3, iSpecialAttackAppendage);
            }
            else if (enPattern == Pattern.SpecialAttack_Variant4)
            {
                int iSpecialAttackAppendage = 0;
                if (SoG.CAS.DifficultySetting > 1)
                    iSpecialAttackAppendage++;
                if (fHPPercent <= 0.6f)
                    iSpecialAttackAppendage++;
                StartSpecialAttack(4, iSpecialAttackAppendage);
            }//wheee
            else if (enPattern == Pattern.TrailFans_Easy)
            {
                int iDif = 0;
                ThrowTrailFans(-1, iDif);
            }
            else if (enPattern == Pattern.TrailFans_Medium)
            {
                int iDif = 1;
                ThrowTrailFans(-1, iDif);
            }
            else if (enPattern == Pattern.TrailFans_Hard)
            {
                int iDif = 2;
                ThrowTrailFans(-1, iDif);
            }
            else if (enPattern == Pattern.TrailFans_Insane)
            {
                int iDif = 3;
                ThrowTrailFans(-1, iDif);
            }
            else if (enPattern == Pattern.GoTo_Middle)
            {
                // Movement patterns also hold off the idle random walk for 100 frames, so the boss
                // stays put for the attack that follows.
                MoveToTarget(new Vector2(371, 1681) + v2PlayfieldOffset);
                iDontMoveFor = 100;
            }
            else if (enPattern == Pattern.GoTo_Top)
            {
                MoveToTarget(new Vector2(370, 1597) + v2PlayfieldOffset);
                iDontMoveFor = 100;
            }
        }
        /// <summary>
        /// Every Instruction value has a branch that adds at least one pattern, so the idle state
        /// can always read the first entry after a refill. HP thresholds: homing 60%, pendulum 70%
        /// and 35%, side fans 50%, side-spawn 60%. The pendulum and side-spawn groups start by
        /// moving to the top, and special 4 starts by moving to the middle.
        /// </summary>
        public void FillPatternListFromInstruction(Instruction enInstruction)
        {
            lenUpcomingPatterns.Clear();
            float fHPPercent = xOwner.xBaseStats.HPAsPercentage;
            if(enInstruction==Instruction.HomingFansAndTrailFans)
            {
                if(fHPPercent>0.6f)
                {
                    lenUpcomingPatterns.Add(Pattern.HomingFans_Medium);
                    if (SoG.CAS.DifficultySetting <= 1)
                        lenUpcomingPatterns.Add(Pattern.TrailFans_Easy);
                    else
                        lenUpcomingPatterns.Add(Pattern.TrailFans_Medium);

                }
                else
                {
                    lenUpcomingPatterns.Add(Pattern.HomingFans_Hard);
                    if (SoG.CAS.DifficultySetting <= 1)
                        lenUpcomingPatterns.Add(Pattern.TrailFans_Medium);
                    else
                        lenUpcomingPatterns.Add(Pattern.TrailFans_Hard);
                }
            }
            else if(enInstruction==Instruction.Pendulum)
            {
                lenUpcomingPatterns.Add(Pattern.GoTo_Top);
                if(fHPPercent>0.7f)
                {
                    lenUpcomingPatterns.Add(Pattern.Pendulum_Easy);
                }
                else if(fHPPercent>0.35f)
                {
                    lenUpcomingPatterns.Add(Pattern.Pendulum_Hard);
                }
                else
                {
                    lenUpcomingPatterns.Add(Pattern.DoublePendulum);
                }
            }
            else if (enInstruction == Instruction.SideFanPattern)
            {
                if(fHPPercent>0.5f)
                {
                    lenUpcomingPatterns.Add(Pattern.SideFanRight_Easy);
                    lenUpcomingPatterns.Add(Pattern.SideFanLeft_Easy);
                    lenUpcomingPatterns.Add(Pattern.SideFanDouble_Easy);
                }
                else
                {
                    lenUpcomingPatterns.Add(Pattern.SideFanRight_Hard);
                    lenUpcomingPatterns.Add(Pattern.SideFanLeft_Hard);
                    lenUpcomingPatterns.Add(Pattern.SideFanDouble_Hard);
                }
            }
            else if (enInstruction == Instruction.SidespawnFiesta)
            {
                lenUpcomingPatterns.Add(Pattern.GoTo_Top);
                if(fHPPercent>0.6f)
                {
                    lenUpcomingPatterns.Add(Pattern.SideSpawnFiesta_Easy);
                }
                else
                {
                    lenUpcomingPatterns.Add(Pattern.SideSpawnFiesta_Medium);
                }
            }
            else if (enInstruction == Instruction.Special1)
            {
                lenUpcomingPatterns.Add(Pattern.SpecialAttack_Variant1);
            }
            else if (enInstruction == Instruction.Special2)
            {
                lenUpcomingPatterns.Add(Pattern.SpecialAttack_Variant2);
            }
            else if (enInstruction == Instruction.Special3)
            {
                lenUpcomingPatterns.Add(Pattern.SpecialAttack_Variant3);
            }
            else if (enInstruction == Instruction.Special4)
            {
                lenUpcomingPatterns.Add(Pattern.GoTo_Middle);
                lenUpcomingPatterns.Add(Pattern.SpecialAttack_Variant4);
            }
        }
        /// <summary>
        /// The eight entries are fixed side fans first, then special, attack, special, attack,
        /// special, attack, special. Picks remove entries, so each of the four specials and each of
        /// the three attacks appears exactly once.
        /// </summary>
        public void RandomizeInstructionList()
        {
            lenUpcomingInstructions.Clear();
            List<Instruction> leAttacks = new List<Instruction>();
            leAttacks.Add(Instruction.HomingFansAndTrailFans);
            leAttacks.Add(Instruction.Pendulum);
            leAttacks.Add(Instruction.SidespawnFiesta);
            List<Instruction> leSpecial = new List<Instruction>();
            leSpecial.Add(Instruction.Special1);
            leSpecial.Add(Instruction.Special2);
            leSpecial.Add(Instruction.Special3);
            leSpecial.Add(Instruction.Special4);
            lenUpcomingInstructions.Add(Instruction.SideFanPattern);
            lenUpcomingInstructions.Add(GetRandomInstructionFromList(leSpecial));
            lenUpcomingInstructions.Add(GetRandomInstructionFromList(leAttacks));
            lenUpcomingInstructions.Add(GetRandomInstructionFromList(leSpecial));
            lenUpcomingInstructions.Add(GetRandomInstructionFromList(leAttacks));
            lenUpcomingInstructions.Add(GetRandomInstructionFromList(leSpecial));
            lenUpcomingInstructions.Add(GetRandomInstructionFromList(leAttacks));
            lenUpcomingInstructions.Add(GetRandomInstructionFromList(leSpecial));
        }

        /// <summary>
        /// Removes the pick from the passed list. RandomizeInstructionList never draws more entries
        /// than a list holds, so the list is never empty here.
        /// </summary>
        Instruction GetRandomInstructionFromList(List<Instruction> lenlol)
        {
            Instruction enNext = lenlol[SoG.CAS.RandomInLogic.Next(lenlol.Count)];
            lenlol.Remove(enNext);
            return enNext;
        }

        /// <summary>
        /// Makes damage ineffective and displays damage as shield, fills the shield with a large
        /// heal, and shakes and flashes the HP bar. This requires the owner to be a Boss whose HP
        /// render component is a MiniBossHPRenderComponent. The shield overlay follows the boss and
        /// fades over 60 frames.
        /// </summary>
        public void ShieldUp()
        {
            xOwner.xBaseStats.bDontExecuteWithReapersBlade = true;
            xOwner.xBaseStats.bDamageIneffective = true;
            xOwner.xBaseStats.bDisplayDamageAsShield = true;
            xOwner.xBaseStats.HealShieldDamage(10000000);
            ((xOwner as SoG.Boss).xHPRenderComponent as SoG.MiniBossHPRenderComponent).iFlash = 10;
            ((xOwner as SoG.Boss).xHPRenderComponent as SoG.MiniBossHPRenderComponent).iShaker = 20;
            xShieldCopy = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(Vector2.Zero, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_Statue_ShieldCopy, global::SoG.RenderMaster.SubRenderLayer.Unregistered, global::SoG.Level.WorldRegion.NotLoaded));
            xShieldCopy.xRenderComponent.xTransform = xOwner.xTransform;
            SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xShieldCopy.xRenderComponent, 60, 1f, 0f), true);
        }
        /// <summary>
        /// Reverses the three flags set by ShieldUp, shows the break effect and sound, and empties
        /// any remaining shield with 100000 damage. It expects xShieldCopy to still be set by
        /// ShieldUp. Clients run the same method through instruction 10.
        /// </summary>
        public void ShieldCrushed()
        {
            xOwner.xBaseStats.bDisplayDamageAsShield = false;
            xOwner.xBaseStats.bDamageIneffective = false;
            xOwner.xBaseStats.bDontExecuteWithReapersBlade = false;
            SoG.SortedAnimated xEff = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_ShieldBreak, global::SoG.RenderMaster.SubRenderLayer.Unregistered, global::SoG.Level.WorldRegion.NotLoaded));
            xEff.xRenderComponent.fVirtualHeight = 5;
            SoG.Program.game.xSoundSystem.PlayCue("crystal_sentry_glass_break", xOwner.xTransform.v2Pos);
            xOwner.xBaseStats.TakeShieldDamage(100000);
            xShieldCopy.bToBeDestroyed = true;
            xShieldCopy = null;
            SendClientInstruction(10);
        }
        public override void OnClientUpdate()
        {
            // Client catch-up works like this. While iClientDelayToCover is positive, each client
            // frame runs a second update: the recursive call sees bInCatchUpUpdate set, runs OnUpdate once and
            // does not recurse again. The client therefore moves at double speed until it has made
            // up about 85% of ClientDelayInFrames, which is the lag behind the host at the moment
            // an attack started.
            OnUpdate();
            if(!bInCatchUpUpdate)
            {
                if(iClientDelayToCover>0)
                {
                    iClientDelayToCover--;
                    bInCatchUpUpdate = true;
                    // The render component is updated in the extra pass too, so animation events
                    // that spawn fans keep pace with the extra logic update.
                    xOwner.xRenderComponent.Update();
                    OnClientUpdate();
                    bInCatchUpUpdate = false;
                }
            }
        }
        /// <summary>
        /// Order per frame: mirror offset and counters, the death branch, ambient loops, orbit
        /// centre, passive-orbit respawn, movement, the homing cycle, shield drain, then the
        /// per-action switch, with the Wait cleanup last.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bActive)
                return;
            ApplyMirrorPlayfield();
            iCounter++;
            iNextHardUpdate--;//like an easy tick but it also stops you from skipping important events :)
            if(iDontMoveFor>0)
            {
                iDontMoveFor--;
            }
            if (bGonnaDie)//death logic
            {
                if (enCurrentAction == Action.GoingForDeath)
                {
                    // After 60 frames: in story mode the arena refight zone disables all
                    // collisions and plays animation 110, and other story zones pass instruction
                    // 50 to bagman 0 if it exists; other game modes play animation 110. The state
                    // goes to idle, but bGonnaDie stays true, so this branch keeps returning
                    // early.
                    if (iCounter >= 60)
                    {
                        if (SoG.CAS.GameMode == SoG.StateMaster.GameModes.Story)
                        {
                            if (SoG.CAS.CurrentZone == SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel)
                            {
                                xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                                xOwner.xRenderComponent.SwitchAnimation(110);
                            }
                            else
                            {
                                if (SoG.Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0))
                                    SoG.Program.game.xEntityMaster.dbyxBagmen[0].OnInstruction(50);
                            }
                        }
                            else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(110);
                        }
                        iCounter = 0;
                        enCurrentAction = Action.Chillin;
                    }
                }
                return;
            }//end of death logic
            // Stops the loud loop when the countdown set at the end of the side-spawn attack
            // reaches zero.
            if(iTurnOffFanSwooshAmbientIn>0)
            {
                iTurnOffFanSwooshAmbientIn--;
                if(iTurnOffFanSwooshAmbientIn==0)
                {
                    if(cueAmbientFanLoop!=null)
                    {
                        cueAmbientFanLoop.Stop();
                        cueAmbientFanLoop = null;
                    }
                }
            }
            // The quiet loop plays exactly while some orbit or second-pendulum fan exists.
            if(cueSilentAmbientFanLoop==null)
            {
                if(lxActiveOrbitFans.Count > 0 || lxExtraPendulumFans.Count>0)
                    cueSilentAmbientFanLoop = SoG.Program.game.xSoundSystem.PlayTrackableInterfaceCue("Priestess_SpinningFanAmbient_Low");
            }else
            {
                if (lxActiveOrbitFans.Count == 0 && lxExtraPendulumFans.Count==0)
                {
                    cueSilentAmbientFanLoop.Stop();
                    cueSilentAmbientFanLoop = null;
                }
            }
            xOrbitTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, -20);
            // Checked only at frame 2 of the idle state and only on the host, and only when no
            // orbit fans are left.
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client && iCounter == 2 && enCurrentAction==Action.Chillin)//passive orbits
            {
                if (lxActiveOrbitFans.Count == 0)//respawn the orbit fans when the boss has none
                    SpawnThePassiveOrbits();
            }
            // Moves one movement-speed step per frame toward the target and clears it once within
            // one step; with speed 2 and 5 pixels to go, the boss moves to 3, then 1, and the
            // target is cleared.
            if(v2CurrentTarget!=Vector2.Zero)
            {
                xOwner.xTransform.v2Pos+= SoG.Utility.Normalize(v2CurrentTarget-xOwner.xTransform.v2Pos)*xOwner.xBaseStats.fMovementSpeed;
                if(Vector2.Distance(xOwner.xTransform.v2Pos,v2CurrentTarget)<xOwner.xBaseStats.fMovementSpeed)
                {
                    v2CurrentTarget = Vector2.Zero;
                }
            }
            // The homing cycle runs while the boss stays idle: capping iCounter at 60 keeps the
            // idle timer from reaching 120 and picking the next pattern.
            if(iHomingSideFansState>0)
            {
                if (iCounter > 60)
                    iCounter = 0;
                iHomingSideFansCounter++;
                int iNeeded = 3;
                if (iSubState == 2)
                    iNeeded = 6;
                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    // With iNeeded 3, pings happen in states 1 to 3 and launches raise the state
                    // to 2, 3 and 4; the next cycle raises it to 5 and destroys the fans. At
                    // sub-state 2, iNeeded is 6, so six pings and six launches happen before
                    // destruction.
                    if(iHomingSideFansCounter==60 && iHomingSideFansState<iNeeded+1)
                    {
                        // Non-players are taken out by index, stepping back after each removal;
                        // with no player left, the local player is targeted.
                        var l = SoG.Program.game._Enemy_GetTargetList(this);
                        for(int i = 0; i < l.Count;i++)
                        {
                            if(l[i].enEntityType!=SoG.IEntity.EntityType.Player)
                            {
                                l.RemoveAt(i);
                                i--;
                            }
                        }
                        var lol = SoG.CAS.LocalPlayer.xEntity;
                        if (l.Count > 0)
                            lol = (PlayerEntity)l[SoG.CAS.RandomInLogic.Next(l.Count)];
                        PingPlayerForHoming(lol.Owner);
                    }
                    // Resting at -20 gives 80 frames to the next ping, and sub-state 2 rests at 40
                    // for 20 frames. Quads: 0 to 3 by default, 0 to 7 at sub-state 1, and at
                    // sub-state 2 odd states launch 4 to 7, so the two quads alternate.
                    if (iHomingSideFansCounter == 100)
                    {
                        iHomingSideFansState++;
                        iHomingSideFansCounter = -20;//standard rest duration between the fans
                        if (iSubState == 2)
                            iHomingSideFansCounter = 40;//standard rest duration between the fans
                        int iStartIndex = 0;//prepare half fanned
                        int iEndIndex = 4;
                        if(iSubState==1)
                        {
                            iStartIndex = 0;//just full fans for substate 1
                            iEndIndex = 8;
                        }
                        if(iSubState==2 && iHomingSideFansState%2==1)
                        {
                            iStartIndex = 4;//send out the next quad of fans in substate 2
                            iEndIndex = 8;
                        }
                        if (iHomingSideFansState < iNeeded + 2)
                            HomingFansHomeIn(xHomingTargetView.xEntity.xTransform.v2Pos,iStartIndex,iEndIndex);//someone grab the homing target pls!
                        else
                            DestroyHomingFans();
                    }
                }
            }
            // While the shield shows, it loses 20, 25, 30 or 35 HP per frame for variants 1, 2, 3
            // and 4, and 40 for variant 3 at strength above 1; only the host breaks it. The
            // special attacks extend their timelines while damage is ineffective, so each attack
            // lasts until the drain and player hits break the shield.
            if (xOwner.xBaseStats.bDisplayDamageAsShield)
            {
                int idmg = 30;
                if (sSubAction == "variant1")
                    idmg = 20;
                else if (sSubAction == "variant2")
                    idmg = 25;
                else if (sSubAction == "variant4")
                    idmg = 35;
                else if (iSpecialAttackStrength > 1)
                    idmg = 40;
                xOwner.xBaseStats.TakeShieldDamage(idmg);
                if (xOwner.xBaseStats.iShieldHP <= 0)
                {
                    if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                        ShieldCrushed();
                }
                // The overlay's animation frame is matched to the boss's each frame so the two
                // stay aligned.
                if (xShieldCopy != null)
                    xShieldCopy.xRenderComponent.AsAnimated().fPassedTicks = xOwner.xRenderComponent.fPassedTicks;
            }
            switch (enCurrentAction)
            {
                case Action.Chillin:
                    {

                        // The decrement cancels the increment at the top of OnUpdate, so idle time
                        // only counts while animation 0 plays.
                        if (xOwner.xRenderComponent.iActiveAnimation != 0)
                            iCounter--;
                        // At frame 40 the host starts a random walk inside the arena box unless a
                        // target or a hold is active; a master patterner of 6 or more sends the
                        // boss to the top instead. While trail fans exist the counter resets to 0,
                        // and the list is dropped once its first fan is flagged for destruction,
                        // which holds the next pattern until the trail attack is over.
                        if (iCounter == 40)
                        {
                            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                            {
                                if (v2CurrentTarget == Vector2.Zero && iDontMoveFor<=0)
                                {
                                    MoveToTarget(SoG.Utility.RandomizePositionInsideRectangle(new Rectangle(219 + (int)v2PlayfieldOffset.X, 1606 + (int)v2PlayfieldOffset.Y, 273, 146), SoG.CAS.RandomInLogic));
                                }
                                if (iMasterPatterner >= 6)
                                    MoveToTarget(new Vector2(367, 1602) + v2PlayfieldOffset);
                            }
                            if (lxTrailFans.Count > 0)
                            {
                                iCounter = 0;
                                if (lxTrailFans[0].bToBeDestroyed)
                                    lxTrailFans.Clear();
                            }
                        }
                        // If the boss is still walking, the timer steps back to 100 and the check
                        // repeats 20 frames later. Otherwise the host refills the queues as
                        // needed, then starts and removes the front pattern.
                        if (iCounter == 120)
                        {
                            if (v2CurrentTarget != Vector2.Zero)
                            {
                                iCounter = 100;
                                return;
                            }
                            v2CurrentTarget = Vector2.Zero;
                            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                            {
                                if (lenUpcomingPatterns.Count == 0)
                                {
                                    if (lenUpcomingInstructions.Count == 0)
                                    {
                                        RandomizeInstructionList();
                                    }
                                    FillPatternListFromInstruction(lenUpcomingInstructions[0]);
                                    lenUpcomingInstructions.RemoveAt(0);
                                }
                                NextActionFromPattern(lenUpcomingPatterns[0]);
                                lenUpcomingPatterns.RemoveAt(0);
                                iCounter = 0;
                            }
                        }
                        // Returning here skips the Wait cleanup below for the idle state.
                        return;
                    }
                case Action.SpecialAttack:
                    {
                        if (sSubAction == "variant1")
                        {
                            // Strength sets gap size, spacing and throw count: 4 fans per gap with
                            // 200-frame spacing and 4 throws, 3 with 140 and 6, or 2 with 125 and
                            // 6. fTimingChange is spacing / 200: 1, 0.7 or 0.625.
                            int iAmountOfSideStarsPerLayer = 4;
                            int iCounterHang = 200;
                            int iThrows = 4;
                            if (iSpecialAttackStrength == 1)
                            {
                                iAmountOfSideStarsPerLayer = 3;
                                iCounterHang = 140;
                                iThrows = 6;
                            }
                            if (iSpecialAttackStrength == 2)
                            {
                                iAmountOfSideStarsPerLayer = 2;
                                iCounterHang = 125;
                                iThrows = 6;
                            }
                            float fTimingChange = (iCounterHang) / 200.0f;
                            if (iCircleAppearCounter < lxActiveOrbitFans.Count)
                            {
                                SoG.Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(lxActiveOrbitFans[iCircleAppearCounter].xRenderComponent, 10));
                                lxActiveOrbitFans[iCircleAppearCounter].xRenderComponent.fAlpha = 1;
                            }
                            iCircleAppearCounter++;
                            //occupy the player
                            int iFirstStageDuration = 400;
                            // For the first 340 frames the boss wanders to random points; at frame
                            // 340 it heads to the arena middle, where the ring closes in.
                            if (xOwner.xRenderComponent.iActiveAnimation == 0 && v2CurrentTarget == Vector2.Zero)
                            {
                                if (iCounter < iFirstStageDuration-60)
                                    v2CurrentTarget = SoG.Utility.RandomizePositionInsideRectangle(new Rectangle(219 + (int)v2PlayfieldOffset.X, 1606 + (int)v2PlayfieldOffset.Y, 273, 146), randSpecialAttack);
                            }
                            if(iCounter==(iFirstStageDuration-60))
                                v2CurrentTarget = new Vector2(375,1690)+v2PlayfieldOffset;//go back to heal
                            // Throw k starts at T = 400 + spacing * k. At T + 60 * fTimingChange
                            // the first throw widens the ring by 25. At T + 100 * fTimingChange
                            // the ring stops, moves to lxGoingDownFans and is set to vanish on
                            // reaching the centre. At T + 160 * fTimingChange a gap opens and the
                            // rest close in. At T + 170 * fTimingChange a new ring spawns unless
                            // this was the last throw. At strength 0, throw 0 runs at 460, 500,
                            // 560 and 570.
                            for (int iThrow = 0; iThrow < iThrows; iThrow++)
                            {
                                if (iCounter == iFirstStageDuration + (int)(60 * fTimingChange) + iCounterHang * iThrow)
                                {
                                    if (iThrow == 0)//ramp up speed on first throw
                                    {
                                        foreach (_EnemySpells_OrbitFans x in lxActiveOrbitFans)
                                        {
                                            x.fMaximumAllowedDistance += 25;
                                        }
                                    }
                                }
                                if (iCounter == iFirstStageDuration + (int)(100 * fTimingChange) + iCounterHang * iThrow)//just annouce they are colliding with the point
                                {
                                    lxGoingDownFans = lxActiveOrbitFans;
                                    lxActiveOrbitFans = new List<_EnemySpells_OrbitFans>();//so the next round simply has a new list to work with
                                    foreach (var x in lxGoingDownFans)
                                    {
                                        x.fRotSpeed = 0;
                                        x.bDestroyIfTouchesOrbitTransform = true;
                                    }
                                }
                                if (iCounter == iFirstStageDuration + (int)(160 * fTimingChange) + iCounterHang * iThrow)//its time to go :)
                                {
                                    // The gap is a run of consecutive fans: with 30 fans and 4 per
                                    // gap, the first index is 0 to 25.
                                    int iRand = randSpecialAttack.Next(lxGoingDownFans.Count - iAmountOfSideStarsPerLayer);
                                    for (int iWeHiding = 0; iWeHiding < iAmountOfSideStarsPerLayer; iWeHiding++)
                                    {
                                        lxGoingDownFans[iRand + iWeHiding].iDestroyCounter = 1;
                                    }
                                    // The closing fans knock back at 20, shrink at 0.75 per frame
                                    // and drop their blocking colliders, so players can walk
                                    // through the ring as it shrinks.
                                    foreach (_EnemySpells_OrbitFans x in lxGoingDownFans)
                                    {
                                        x.xAttackPhasePlayer.xStats.bDontTriggerPlayerInvincibility = false;
                                        x.xAttackPhasePlayer.xStats.fKnockBack = 20;
                                        x.fDistanceSpeed = -0.75f;
                                        if (x.colCollider != null)
                                            x.colCollider.bIsActive = false;
                                    }
                                }
                                if (iCounter == iFirstStageDuration + (int)(170 * fTimingChange) + iCounterHang * iThrow)//its time for new missles :)
                                {
                                    if (iThrow < iThrows - 1)
                                    {
                                        float fMax = 30;
                                        if (iSpecialAttackStrength == 2)
                                            fMax = 28;
                                        for (int i = 0; i < fMax; i++)
                                        {
                                            float fRot = ((MathHelper.Pi * 2) / (fMax)) * i;
                                            // Each new ring of 30 (28 at strength 2) grows at 1 /
                                            // fTimingChange per frame, so it reaches distance 125
                                            // sooner at higher strength.
                                            _EnemySpells_OrbitFans x = CreateSpecialOrbitFan(1, -MathHelper.Pi + fRot, 0.03f, 1f/fTimingChange, 125, iSpecialAttackIDPoolStart++);
                                            x.iTrailSpawnInterval = 50000;
                                        }
                                    }
                                }
                            }
                            // While damage is ineffective, reaching the last throw's start sends
                            // the counter back one spacing, repeating the last throw until the
                            // shield breaks.
                            if (xOwner.xBaseStats.bDamageIneffective)
                            {
                                if (iCounter == iCounterHang * (iThrows - 1) + iFirstStageDuration)
                                {
                                    iCounter -= iCounterHang;
                                }
                            }
                            // Ends 60 frames after the last throw's slot; the negative counter of
                            // -60 * fTimingChange lengthens the pause before the idle timer moves
                            // on.
                            if (iCounter == iFirstStageDuration + iCounterHang * iThrows + 60)
                            {
                                enCurrentAction = Action.Chillin;
                                iCounter = (int)(-60 * fTimingChange);
                                DestroyAllOrbitingFans();
                            }
                        }
                        else if (sSubAction == "variant2")
                        {
                            int iArt = 6;
                            iArt += 2 * (iSpecialAttackStrength);
                            if (iCircleAppearCounter < lxActiveOrbitFans.Count)
                            {
                                SoG.Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(lxActiveOrbitFans[iCircleAppearCounter].xRenderComponent, 10));
                                lxActiveOrbitFans[iCircleAppearCounter].xRenderComponent.fAlpha = 1;
                            }
                            iCircleAppearCounter++;
                            // Reveal continues during the startup animation, but the hop logic
                            // waits for animation 0.
                            if (xOwner.xRenderComponent.iActiveAnimation != 0)
                                return;
                            // Built once per attack. Strength 1 places a 3 by 2 grid with cells of
                            // 125 by 85 pixels, and strength 2 a 5 by 3 grid with cells of 75 by
                            // 57. Each fan sits at its cell centre plus up to 20 pixels of random
                            // offset.
                            if (lxSpecialVariant2Extras.Count == 0)
                            {
                                if (iSpecialAttackStrength >= 1)
                                {
                                    //spawn extra fans(grid from last side fans)
                                    Rectangle rt2Bounds = new Rectangle(214+(int)v2PlayfieldOffset.X, 1600+(int)v2PlayfieldOffset.Y, 377, 171);
                                    int iWide = 3;
                                    int iSplit = 2;
                                    if (iSpecialAttackStrength == 2)
                                    {
                                        iWide = 5;
                                        iSplit = 3;
                                    }
                                    int iPixelSideMax = rt2Bounds.Width / iWide;
                                    int iPixelSplitMax = rt2Bounds.Height / iSplit;
                                    Vector2 v2PixelMoveOffsetCenter = new Vector2(iPixelSideMax, iPixelSplitMax) / 2;
                                    for (int i = 0; i < iWide; i++)
                                    {
                                        for (int i2 = 0; i2 < iSplit; i2++)
                                        {
                                            Vector2 v2Pos = new Vector2(rt2Bounds.Left + (rt2Bounds.Width / iWide * i), rt2Bounds.Top + (rt2Bounds.Height / iSplit * i2)) + v2PixelMoveOffsetCenter;
                                            v2Pos += SoG.Utility.RandomizeVector2Direction(randSpecialAttack) * 20;
                                            // Both waypoints are the same point and each leg lasts
                                            // 60000 frames, so these side fans stay still;
                                            // breaking power -1 and a fade-in are applied as they
                                            // appear.
                                            var lol = CreateSideFan(iSpecialAttackIDPoolStart++, 0
                                                , new List<Vector2> { v2Pos, v2Pos }
                                            , new List<int> { 60000, 60000 });
                                            lol.xTransform.SetBoth(v2Pos);
                                            lxSpecialVariant2Extras.Add(lol);
                                            lol.iTrailSpawnInterval = 60000;
                                            lol.xAttackPhasePlayer.xStats.iBreakingPower = -1;
                                            SoG.Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(lol.xRenderComponent, 25, fTargetOpacity: 1), false);
                                        }
                                    }
                                }
                            }
                            // If no move is pending and frame 85 has passed, the counter jumps
                            // back to 40, so frame 60 comes round again and rolls the next
                            // destination.
                            if (v2CurrentTarget == Vector2.Zero && v2WantTargetDuringVariant2 == Vector2.Zero && iCounter > 85)//if somehow we ended up in this state at a time where it cant generate, ensure generation
                            {
                                iCounter = 40;
                            }
                            // Rerolls while the point is closer than 150 - i, where i is the
                            // number of rerolls so far, so the loop ends after at most 150
                            // rerolls. The seal and sound mark the spot 25 frames before the move.
                            if (iCounter == 60)//roll a destination that is in playfield and comfortably far away and throw up a sign for it
                            {
                                v2WantTargetDuringVariant2 = SoG.Utility.RandomizePositionInsideRectangle(new Rectangle(219 + (int)v2PlayfieldOffset.X, 1626 + (int)v2PlayfieldOffset.Y, 273, 126), randSpecialAttack);
                                for (int i = 0; Vector2.Distance(v2WantTargetDuringVariant2, xOwner.xTransform.v2Pos) < 150 - i; i++)
                                    v2WantTargetDuringVariant2 = SoG.Utility.RandomizePositionInsideRectangle(new Rectangle(219 + (int)v2PlayfieldOffset.X, 1626 + (int)v2PlayfieldOffset.Y, 273, 126), randSpecialAttack);
                                SoG.Program.game._EntityMaster_AddWatcher(new TempleGuardian_GroundSeal(v2WantTargetDuringVariant2, 40), true);
                                SoG.Program.game.xSoundSystem.PlayCue("Priestess_GroundSigilAppear", new TransformComponent(v2WantTargetDuringVariant2));
                            }
                            // Each hop adds one to iSubState. The sixth ends the attack only once
                            // the shield is down; otherwise the count steps back to 5 and the
                            // guard above keeps the hops going.
                            if (iCounter == 85)
                            {
                                v2CurrentTarget = v2WantTargetDuringVariant2;
                                v2WantTargetDuringVariant2 = Vector2.Zero;
                                iSubState++;
                                if (iSubState == 6)
                                {
                                    if (xOwner.xBaseStats.bDamageIneffective)
                                    {
                                        iSubState--;
                                        return;
                                    }
                                    // Ending clears the ring, the move-speed bonus added by event
                                    // 1 and the stationary grid.
                                    DestroyAllOrbitingFans();
                                    enCurrentAction = Action.Chillin;
                                    iCounter = 0;
                                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0;
                                    for (int i = 0; i < lxSpecialVariant2Extras.Count; i++)
                                        lxSpecialVariant2Extras[i].iDestroyCounter = 1;
                                    lxSpecialVariant2Extras.Clear();
                                }
                            }
                        }
                        else if (sSubAction == "variant3")//circle of fans with ways to avoid
                        {
                            if (iCircleAppearCounter < lxActiveOrbitFans.Count)
                            {
                                SoG.Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(lxActiveOrbitFans[iCircleAppearCounter].xRenderComponent, 10));
                                lxActiveOrbitFans[iCircleAppearCounter].xRenderComponent.fAlpha = 1;
                            }
                            iCircleAppearCounter++;
                            // The counter is held while the startup animation plays, so frame 30
                            // counts from when the boss is back on animation 0.
                            if (xOwner.xRenderComponent.iActiveAnimation != 0)
                            {
                                iCounter--;
                                return;
                            }
                            //make him wander
                            if (iSpecialAttackStrength < 2)
                            {
                                if (xOwner.xRenderComponent.iActiveAnimation == 0 && v2CurrentTarget == Vector2.Zero)
                                {
                                    v2CurrentTarget = SoG.Utility.RandomizePositionInsideRectangle(new Rectangle(231+(int)v2PlayfieldOffset.X, 1656+(int)v2PlayfieldOffset.Y, 319, 96), randSpecialAttack);
                                }
                            }else//lower the amount of time he spends in each spot and get faster over time
                            {
                                //roll destinations fast
                                if (iCounter>60&&(iCounter-61)%120==0)//roll a destination that is in playfield and comfortably far away and throw up a sign for it
                                {
                                    v2WantTargetDuringVariant2 = SoG.Utility.RandomizePositionInsideRectangle(new Rectangle(219 + (int)v2PlayfieldOffset.X, 1656 + (int)v2PlayfieldOffset.Y, 273, 96), randSpecialAttack);
                                    for (int i = 0; Vector2.Distance(v2WantTargetDuringVariant2, xOwner.xTransform.v2Pos) < 150 - i; i++)
                                        v2WantTargetDuringVariant2 = SoG.Utility.RandomizePositionInsideRectangle(new Rectangle(219 + (int)v2PlayfieldOffset.X, 1656 + (int)v2PlayfieldOffset.Y, 273, 96), randSpecialAttack);
                                    SoG.Program.game._EntityMaster_AddWatcher(new TempleGuardian_GroundSeal(v2WantTargetDuringVariant2, 30), true);
                                    SoG.Program.game.xSoundSystem.PlayCue("Priestess_GroundSigilAppear", new TransformComponent(v2WantTargetDuringVariant2));
                                }
                                if (iCounter > 60 && (iCounter - 61) % 120 == 30)
                                {
                                    v2CurrentTarget = v2WantTargetDuringVariant2;
                                }
                            }
                            //rotation start fan speedup
                            
                             if(iCounter >= 30)
                            {
                                // Rotation ramps from frame 30 to full speed at frame 90; at
                                // strength 2, frame 60 gives 0.5 * 0.07 = 0.035. Maximum speeds
                                // are 0.03, 0.04 and 0.07 by strength.
                                float fMax = 0.03f;
                                if (iSpecialAttackStrength == 1)
                                    fMax = 0.04f;
                                else if(iSpecialAttackStrength==2)
                                    fMax = 0.07f;
                                int iStart = iCounter - 30;
                                float fper = iStart / 60.0f;
                                if (fper > 1)
                                    fper = 1;
                                
                                foreach(var x in lxActiveOrbitFans)
                                {
                                    x.fRotSpeed = fMax*fper;
                                }
                            }
                             //pick new direction on an interval
                             if (iSpecialAttackStrength == 1)
                             {
                                 // At strength 1, every fan, spoke included, reverses direction at
                                 // the scheduled frame, and the next reversal is scheduled 60 to
                                 // 179 frames later.
                                 if(iCounter==iTurnAroundFanThingyIn)
                                 {
                                     iTurnAroundFanThingyIn += randSpecialAttack.Next(120) + 60;
                                     foreach(var x in lxActiveOrbitFans)
                                     {
                                         x.iRotDir *= -1;
                                     }
                                 }
                             }
                            //end
                             if (iCounter >= 600&&!xOwner.xBaseStats.bDamageIneffective)
                            {
                                DestroyAllOrbitingFans();
                                enCurrentAction = Action.Chillin;
                                iCounter = 0;
                            }
                        }
                        else if (sSubAction == "variant4")//spin and ring and spirals
                        {
                            if (iCircleAppearCounter < lxActiveOrbitFans.Count)
                            {
                                SoG.Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(lxActiveOrbitFans[iCircleAppearCounter].xRenderComponent, 10));
                                lxActiveOrbitFans[iCircleAppearCounter].xRenderComponent.fAlpha = 1;
                            }
                            iCircleAppearCounter++;
                            // The counter is held during the startup animation, as in variant 3.
                            if (xOwner.xRenderComponent.iActiveAnimation != 0)
                            {
                                iCounter--;
                                return;
                            }
                            // The ring ramps to 0.03 per frame over the 60 frames after frame 30.
                            if (iCounter >= 30)
                            {

                                float fMax = 0.03f;
                                int iStart = iCounter - 30;
                                float fper = iStart / 60.0f;
                                if (fper > 1)
                                    fper = 1;

                                foreach (var x in lxActiveOrbitFans)
                                {
                                    x.fRotSpeed = fMax * fper;
                                }
                            }
                            int iSpinForThisLong = 600;
                            if (iCounter >= 60)
                            {
                                // From frame 60, a fan leaves the ring every 40, 30 or 24 frames
                                // at speed 2, 2.2 or 2.5 by strength. It starts at distance 125
                                // and at a random angle, with hits from frame 10; its end speed is
                                // set to minus the shoot-out speed.
                                float fShootOutSpeed = 2f;
                                int iShootOutFansEvery = 40;
                                if (iSpecialAttackStrength == 1)
                                {
                                    fShootOutSpeed = 2.2f;
                                    iShootOutFansEvery = 30;
                                }
                                else if (iSpecialAttackStrength == 2)
                                {
                                    fShootOutSpeed = 2.5f;
                                    iShootOutFansEvery = 24;
                                }
                                // While the shield holds, reaching 600 - 200 / speed (500 at speed
                                // 2, 510 at 2.2, 520 at 2.5) sends the counter back by the spawn
                                // interval plus one, so spawning keeps cycling below that limit
                                // and the end is never reached.
                                if (xOwner.xBaseStats.bDamageIneffective)
                                {
                                    if(iCounter>=iSpinForThisLong-(int)(200/fShootOutSpeed))
                                        iCounter -= iShootOutFansEvery + 1;//match the increase per frame using this
                                }
                                if (iCounter % iShootOutFansEvery == 0)
                                {
                                    // No new fans spawn during the final 200 / speed frames, which
                                    // gives those already out time to finish.
                                    if(iCounter < iSpinForThisLong - (int)(200 / fShootOutSpeed))
                                    {
                                        _OrbitFansAutoAddOverride = lxSpecialVariant4Extras;
                                        float fRand = (float)(randSpecialAttack.NextDouble() * MathHelper.Pi * 2);
                                        var lol = CreateOrbitFan(1, -MathHelper.Pi + fRand, 0, fShootOutSpeed, 150, iSpecialAttackIDPoolStart++);
                                        lol.fCurDistance = 125;
                                        lol.iRegisterAttackPhaseAt = 10;
                                        lol.iSpecialAttack4State = 1;
                                        lol.fSpecialAttack4EndSpeed = -fShootOutSpeed;
                                        _OrbitFansAutoAddOverride = null;
                                    }
                                }
                                // Fans past distance -110 are flagged, their distance speed is
                                // halved and they leave the list; the index steps back after each
                                // removal.
                                for (int i = 0; i < lxSpecialVariant4Extras.Count; i++)
                                {
                                    if (lxSpecialVariant4Extras[i].fCurDistance < -110)
                                    {
                                        lxSpecialVariant4Extras[i].iDestroyCounter = 1;
                                        lxSpecialVariant4Extras[i].fDistanceSpeed /= 2;
                                        lxSpecialVariant4Extras.RemoveAt(i--);
                                    }
                                }
                            }
                            // Ends at frame 600 with the ring cleared and the extras list emptied.
                            if (iCounter >= iSpinForThisLong)
                            {
                                DestroyAllOrbitingFans();
                                enCurrentAction = Action.Chillin;
                                iCounter = 0;
                                lxSpecialVariant4Extras.Clear();
                            }
                        }
                        break;
                    }
                // Pendulum swinging runs through UpdateInStasis each frame.
                case Action.PendulumAttack:
                    UpdateInStasis();
                    break;
                case Action.SideSpawnFiesta:
                    {
                        // Spawns on frames where iCounter % frequency equals 1, so a frequency of
                        // 12 spawns at 1, 13, 25 and so on, and 50 ticks take about 600 frames.
                        // The double variant spawns one fan per side on each tick.
                        int iRate = iSideSpawnFiestaFrequency;
                        float fSpeed = 2f*(18.0f / iSideSpawnFiestaFrequency);
                        if (iCounter % iRate == 1)
                        {
                            if (iSideSpawnCounter < 50)
                            {
                                if (cueAmbientFanLoop == null)
                                {
                                    cueAmbientFanLoop = SoG.Program.game.xSoundSystem.PlayTrackableInterfaceCue("Priestess_SpinningFanAmbient");
                                }
                                iSideSpawnCounter++;
                                if (sSubAction == "Double" || sSubAction == "Right")
                                {
                                    // Rows are random between 1600 and 1769 before the offset, but
                                    // every seventh tick (count % 7 == 0) spawns near the top at
                                    // 1600 to 1604, and count % 7 == 2 spawns at the bottom at
                                    // 1770, so both edges are covered.
                                    int iRandHeight = 1600 + randSpecialAttack.Next(170) + (int)v2PlayfieldOffset.Y;
                                    if (iSideSpawnCounter % 7 == 0)
                                        iRandHeight = 1600 + randSpecialAttack.Next(5) + (int)v2PlayfieldOffset.Y;
                                    if (iSideSpawnCounter % 7 == 2)
                                        iRandHeight = 1770 + (int)v2PlayfieldOffset.Y;
                                    var lol = CreateBendingSideFan(1, iRandHeight, iSideSpawnFiestaIDPoolStart++);
                                    SoG.Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(lol.xRenderComponent, 30));
                                    lol.fCurrentSpeed = fSpeed;
                                }
                                if (sSubAction == "Double" || sSubAction == "Left")
                                {
                                    int iRandHeight = 1600 + randSpecialAttack.Next(170) + (int)v2PlayfieldOffset.Y;
                                    if (iSideSpawnCounter % 7 == 0)
                                        iRandHeight = 1600 + randSpecialAttack.Next(5) + (int)v2PlayfieldOffset.Y;
                                    if (iSideSpawnCounter % 7 == 2)
                                        iRandHeight = 1770 + (int)v2PlayfieldOffset.Y;
                                    var lol = CreateBendingSideFan(-1, iRandHeight, iSideSpawnFiestaIDPoolStart++);
                                    SoG.Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(lol.xRenderComponent, 30));
                                    lol.fCurrentSpeed = fSpeed;
                                }
                            }
                            else
                            {
                                // After 50 ticks the boss goes idle with a 30-frame delay, ends
                                // the throw loop and stops the loud loop 240 frames later.
                                enCurrentAction = Action.Chillin;
                                iCounter = -30;
                                bEndLoopingThrow = true;
                                iTurnOffFanSwooshAmbientIn = 240;
                            }
                        }
                    }
                    break;
            }

            // A Wait sub-action lasts until the counter is zero or above.
            if (sSubAction == "Wait")
            {
                if (iCounter >= 0)
                    sSubAction = "";
            }
        }//end of UpdateDer
    }
}
