/*
 * Drives one brawler enemy as a state machine over the Action enum. OnUpdate advances scripted
 * moves every tick: side jumps, walks to throw, catch and smoke spots, reviving, and the jump back
 * into the fight. The roaming Chilling AI runs only on a non-client and re-decides its target,
 * spacing, circling and attacks every few ticks. Outside code, such as the object in xBagman,
 * pushes the brawler into scripted states through the public Prepare, Do and Go methods, and
 * animation events passed to OnAnimationCallback finish them by throwing, toggling the jump shadow
 * or returning to Chilling. The server mirrors some transitions to clients with
 * SendClientInstruction codes 0, 1, 2 and 100, which InstructionsFromServer replays, while
 * OnClientUpdate lets a client run scripted states locally and hands Chilling back to server sync.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
	/// <summary>
	/// Per-enemy behaviour object; the constructor leaves it inactive, so OnUpdate only keeps the
	/// server position in step until bActive is set to true elsewhere or by the end of a revive.
	/// </summary>
	public class TediBrawler_MK2 : EnemyBehaviour
    {
        /// <summary>
        /// Only Chilling runs the roaming AI. Throw, SuperThrow, WaitingForSmokeGoAhead,
        /// PrepareForSmoke, InSmoke, SuperSpin, GotWeaponBack and WaitingForThrowGoAhead get no
        /// per-tick work in OnUpdate, so they end only through public calls or animation events.
        /// </summary>
        public enum Action
        {
            Chilling = 0,
            JumpToSide,
            InJump,
            LookingForThrowPosition,
            WaitingForThrowGoAhead,
            Throw,
            SuperThrow,
            GoToSmokeSpot,
            WaitingForSmokeGoAhead,
            PrepareForSmoke,
            InSmoke,
            SuperSpinIndicator,
            SuperSpin,
            GoingToCatchSpot,
            GotWeaponBack,
            GoingBackIntoFight,
            Reviving
        }

        /// <summary>
        /// Public so the coordinating code can read and set the state directly; OnClientUpdate also
        /// uses it to decide whether the server or the local simulation owns the position.
        /// </summary>
        public Action enAction = Action.Chilling;

        /// <summary>
        /// Tick counter shared by the Reviving timeline, the startup delay, both jump timelines and
        /// the Chilling AI, where it also timestamps direction flips; methods that start a timed
        /// state zero it first.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Ticks left until the Chilling AI re-decides; it drops every Chilling tick but is only
        /// acted on while the current animation is move-cancellable, so attacks are never
        /// interrupted by a decision.
        /// </summary>
        private int iNextHardUpdate = 0;
        /// <summary>
        /// Players farther than this are ignored when picking the nearest living player to lock
        /// onto.
        /// </summary>
        float fAggroDistance = 800.0f;
        /// <summary>
        /// An attack is only considered while the believed target position is between
        /// fMinAttackDistance and this distance.
        /// </summary>
        float fFurthestAllowedDistance = 35.0f;
        float fMinAttackDistance = 5.0f;
        bool bInited = false;
        /// <summary>
        /// iCounter value at the last random flip of the circling direction; a new flip needs more
        /// than 600 further ticks.
        /// </summary>
        int iLastDirectionChange = 0;
        /// <summary>
        /// Sampled once, on the first active update, and used to scale circling and passive-action
        /// odds; later joins or leaves do not change it.
        /// </summary>
        int iNumberOfPlayers = 1;

        /// <summary>
        /// Cleared by each throw and set by RetrieveTheWeapon; ThrowTheWeapon returns early while
        /// it is false, so a second throw request for the same weapon does nothing.
        /// </summary>
        public bool bHasWeapon = true;
        /// <summary>
        /// Dereferenced without a null check by animation event 12 and, on a client only, by
        /// RetrieveTheWeapon and on arrival at the catch spot; only Kill checks it for null.
        /// </summary>
        public Bagmen.FestivalBlackFerretsBattleBagman xBagman = null;

        /// <summary>
        /// Radius of the circle the rotation step is checked against: 50 normally, 30 once the
        /// circle timer runs out, and back to 50 after an attack.
        /// </summary>
        float fTargetDistance = 50.0f;
        /// <summary>
        /// Sign of the circling rotation step, +1 or -1; it is re-rolled on every decision in which
        /// a player is locked onto.
        /// </summary>
        int fRotDir = 1;

        /// <summary>
        /// Its alpha is set to 1 and 0 by animation events 1 and 2, and a positive alpha is what
        /// starts the InJump and GoingBackIntoFight timelines.
        /// </summary>
        public SoG.StaticRenderComponent xShadowRC = null;

        /// <summary>
        /// The X value only picks the side: below 390 the side jump runs toward smaller X and the
        /// return jump toward larger X. The Y value is the row the walk to a throw or catch spot
        /// ends on.
        /// </summary>
        public Vector2 v2TargetSidePosition;

        /// <summary>
        /// 0 while maneuvering around the target; 1 while standing still and facing it, until the
        /// next decision resets it to 0.
        /// </summary>
        int iPassiveAction = 0;
        /// <summary>
        /// Circle timer, counted down each Chilling tick. While it is above zero the brawler may
        /// pause in a passive stance; once it runs out, the circle may be tightened to 30.
        /// </summary>
        int iWannaCircleBaby = 0;

        /// <summary>
        /// Point on the circle of radius fTargetDistance around the target, used to decide whether
        /// a rotation step is kept.
        /// </summary>
        Vector2 v2TargetPos = Vector2.Zero;

        /// <summary>
        /// Stored target for the throw that animation event 0 triggers.
        /// </summary>
        Vector2 v2WeaponThrowTarget = Vector2.Zero;
        Vector2 v2WeaponThrowDir = Vector2.Zero;

        /// <summary>
        /// Angle in radians built from Atan2(x, -y) of the direction to the target, then stepped by
        /// 0.1 per decision while circling.
        /// </summary>
        float fCurrentRotation = 0.0f;
        /// <summary>
        /// Per-tick Chilling movement direction, scaled by movement speed each tick; Vector2.Zero
        /// means stand still.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Slot 0 to 3 around the target, passed to AnimationDirectionToVector2 to offset the
        /// approach point by 30 units, and chosen so that two brawlers on the same player take
        /// different axes.
        /// </summary>
        byte byEngageDir = 4; // 4 means invalid

        /// <summary>
        /// While positive, each Chilling tick moves the owner one unit against its facing direction
        /// and decrements this count; a hit on the owner clears it.
        /// </summary>
        public int iShieldKnockLol = 0;
        /// <summary>
        /// Countdown of Chilling ticks; when it reaches zero the brawler switches to animation 12,
        /// or 13 if facing direction 3.
        /// </summary>
        public int iDowned = 0;

        /// <summary>
        /// Radius of the sphere collider spawned by DoSuperSpinAttack.
        /// </summary>
        public float fSpinAttackRadius = 56.0f;

        /// <summary>
        /// Enemy handed to each thrown projectile as the one who takes it; set by both prepare
        /// methods.
        /// </summary>
        SoG.Enemy xTargetForWeaponThrow = null;
        /// <summary>
        /// Speed of a regular throw; PrepareThrowWeapon overwrites it on every call.
        /// </summary>
        public float fRegularThrowVelocity = 6.0f;

        /// <summary>
        /// A non-client does nothing while this is false except count 90 ticks of iCounter; a hit
        /// ends the wait at once, and clients never wait.
        /// </summary>
        public bool bStartupChill = false;

        /// <summary>
        /// Post-incremented for every projectile spawned; being a ushort, it wraps to 0 after
        /// 65535.
        /// </summary>
        public ushort iLocalSpellIDPool = 0;

        /// <summary>
        /// Effect whose transform is shared with the owner so it follows the brawler; it stays
        /// invisible until DoSuperSpinIndicator fades it.
        /// </summary>
        public SoG.SortedAnimated xSuperSpinIndicator = null;

        /// <summary>
        /// Builds the jump shadow and the super spin indicator, both following the owner transform
        /// and both starting with alpha 0, so neither shows until an animation event or a spin call
        /// raises it.
        /// </summary>
        public TediBrawler_MK2(SoG.Enemy xEnemy)
        {
            xOwner = xEnemy;

            bActive = false;

            xShadowRC = new SoG.StaticRenderComponent(SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Freddy/Jump/Shadow"), xOwner.xTransform);
            xShadowRC.fAlpha = 0.0f;
            // Registered once here; nothing in this class unregisters it, not even Kill, which
            // only changes collision and animation state.
            SoG.Program.game.xRenderMaster.RegisterShadowLayer(xShadowRC, 60);

            xSuperSpinIndicator = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(Vector2.Zero, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_SuperSpinIndicator));
            xSuperSpinIndicator.xRenderComponent.xTransform = xOwner.xTransform;
            xSuperSpinIndicator.xRenderComponent.fAlpha = 0.0f;
        }

        /// <summary>
        /// Scans every enemy for another living, not yet destroyed brawler locked onto the same
        /// target and returns that brawler's engage slot. It returns 4 when none is found, and may
        /// also return 4 when the one found has no slot yet. Only the first match in dictionary
        /// order counts.
        /// </summary>
        byte OtherBrawlerBotAttackDirection(SoG.WorldActor xTarget)
        {
            foreach (SoG.Enemy xDude in SoG.Program.GetTheGame().dixEnemyList.Values)
            {
                if (xDude != xOwner)
                    if (!xDude.bToBeDestroyed)
                        if (xDude.xBaseStats.iHP > 0)
                            if (xDude.xBehaviour is TediBrawler_MK2)
                                if ((xDude.xBehaviour as TediBrawler_MK2).xPlayerLockedOnto == xTarget)
                                    return (xDude.xBehaviour as TediBrawler_MK2).byEngageDir;
            }

            return 4;
        }

        /// <summary>
        /// Starts the side jump: the brawler runs sideways at triple speed to an X limit, jumps,
        /// then walks to the Y of v2TargetPos. Movement collisions, knockback, death, and stasis
        /// are all suppressed, and these are restored only when a GoingBackIntoFight jump lands.
        /// </summary>
        public void PrepareSideParty(Vector2 v2TargetPos)
        {
            enAction = Action.JumpToSide;
            this.v2TargetSidePosition = v2TargetPos;
            this.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);
            UltraSpeed();
            this.xOwner.xBaseStats.iKnockbackResistance = 100;
            this.xOwner.xTransform.v2SmoothPush = Vector2.Zero;
            xOwner.xBaseStats.bDeathImmune = true;
            xOwner.xBaseStats.fStasisModifier = 0.2f;
            SoG._Spells_StasisInstance.BreakStasisOnEnemy(xOwner);
        }

        /// <summary>
        /// Redirects the brawler to walk along Y to a new catch row; on arrival OnUpdate sets
        /// Throw, or on a client GotWeaponBack if the weapon is already back and the bagman state
        /// is 22.
        /// </summary>
        public void AdjustThrowWeaponCatchPosition(Vector2 v2TargetPos)
        {
	        enAction = Action.GoingToCatchSpot;
	        v2TargetSidePosition = v2TargetPos;
        }

        /// <summary>
        /// Starts the throw animation and fast-forwards it by iSkipFrames frames plus the client
        /// delay, so a late call stays in step. A non-positive fThrowVelocity falls back to 6 plus
        /// the difficulty setting; on difficulty 2 that is 8.
        /// </summary>
        public void PrepareThrowWeapon(Vector2 v2Target, SoG.Enemy xPersonWhoTakesIt, float fThrowVelocity = 0.0f, int iSkipFrames = 0)
        {
            if (fThrowVelocity <= 0.0f)
            {
                fThrowVelocity = 6 + SoG.CAS.DifficultySetting;
            }
            enAction = Action.Throw;
            fRegularThrowVelocity = fThrowVelocity;
            xTargetForWeaponThrow = xPersonWhoTakesIt;
            v2WeaponThrowTarget = v2Target;

            // Animation 43 is used left of X 380 and 44 from 380 on.
            xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.xTransform.v2Pos.X < 380 ? 43 : 44));
            // Example: with 5 ticks per frame, 2 skipped frames and a client delay of 3, the
            // offset is 13 ticks. A total above 8 frames, such as 45 ticks against a cap of 40, is
            // clamped to 40 and throws at once.
            int iTime = xOwner.xRenderComponent.GetCurrentAnimation().iTicksPerFrame * iSkipFrames;
            iTime += SoG.CAS.ClientDelayInFrames;
            if (iTime > xOwner.xRenderComponent.GetCurrentAnimation().iTicksPerFrame * 8)
            {
                iTime = xOwner.xRenderComponent.GetCurrentAnimation().iTicksPerFrame * 8;
                // The later animation event 0 calls ThrowTheWeapon again, but bHasWeapon is
                // already false by then, so only one projectile leaves.
                ThrowTheWeapon(v2WeaponThrowTarget);
            }
            // Only a positive offset is written, so with no skip and no delay the animation starts
            // from its own beginning.
            if (iTime > 0)
                this.xOwner.xRenderComponent.fPassedTicks = iTime;
        }

        /// <summary>
        /// Same setup as PrepareThrowWeapon but with no frame skip and no early throw, so the
        /// double throw always waits for animation event 0. Setting enAction before that event is
        /// what makes ThrowTheWeapon route to SuperThrowTheWeapon.
        /// </summary>
        public void PrepareSUPERThrowWeapon(Vector2 v2Target, SoG.Enemy xPersonWhoTakesIt)
        {
	        enAction = Action.SuperThrow;

	        xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.xTransform.v2Pos.X < 380 ? 43 : 44));
	        xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.xTransform.v2Pos.X < 380 ? 43 : 44));

	        int iTime = 0;
	        iTime += SoG.CAS.ClientDelayInFrames;
	        if (iTime > xOwner.xRenderComponent.GetCurrentAnimation().iTicksPerFrame * 8)
	        {
		        iTime = xOwner.xRenderComponent.GetCurrentAnimation().iTicksPerFrame * 8;
	        }

	        if (iTime > 0)
		        xOwner.xRenderComponent.fPassedTicks = iTime;

		    xTargetForWeaponThrow = xPersonWhoTakesIt;
	        v2WeaponThrowTarget = v2Target;
        }

        /// <summary>
        /// Spawns one projectile at a hand offset from the owner, flying toward v2Target at
        /// fRegularThrowVelocity, with the catcher attached.
        /// </summary>
        public void ThrowTheWeapon(Vector2 v2Target)
        {
            if (!bHasWeapon)
                return;

            // The super throw reuses the same entry point and weapon check, so animation event 0
            // needs no special case.
            if (this.enAction == Action.SuperThrow)
            {
                SuperThrowTheWeapon(v2Target);
                return;
            }

            Vector2 v2StartPos = xOwner.xTransform.v2Pos;
            Vector2 v2DirChange;
            // A facing direction of 3 puts the release point 4 units to the smaller X; any other
            // direction puts it 4 units the other way. Both are 11 units up.
            if (xOwner.byAnimationDirection == 3)
            {
                v2DirChange = new Vector2(-4, -11);
            }
            else
            {
                v2DirChange = new Vector2(4, -11);
            }
            v2StartPos += v2DirChange;
            // The target is raised by the same 11 units, so the release point and the aim point
            // share the same vertical shift.
            v2Target += new Vector2(0, v2DirChange.Y);
            v2WeaponThrowDir = SoG.Utility.Normalize(v2Target - v2StartPos);

            bHasWeapon = false;
            SoG.TeddyFreddyWeaponThrow xProj = SoG.Program.game._EntityMaster_AddSpellInstance(iLocalSpellIDPool++, SoG.SpellCodex.SpellTypes._EnemySkill_TeddyFreddy_Throw, xOwner, v2StartPos) as SoG.TeddyFreddyWeaponThrow;
            // The projectile takes the owner's collider layers plus flag 15, written after the
            // copy so that the copy does not overwrite it.
            xProj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            xProj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = SoG.Utility.AddIntFlag(xProj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, 15);
            xProj.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
            xProj.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xProj.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
            xProj.xAttackPhasePlayer.xStats.fKnockBack = 20.0f;
            xProj.xAttackPhasePlayer.xStats.iBreakingPower = 2;
            xProj.fVelocity = this.fRegularThrowVelocity;

		    xProj.v2TargetPos = v2Target;
		    xProj.xPersonWhoTakesIt = this.xTargetForWeaponThrow;
        }

        /// <summary>
        /// Spawns two projectiles with zigzag radii of +54 and -54 and the same interval, so their
        /// paths mirror each other around the straight line to the target. Their speed is 3 plus
        /// the difficulty setting, and the interval is 3, or 4 above difficulty 1.
        /// </summary>
        public void SuperThrowTheWeapon(Vector2 v2Target)
        {
            Vector2 v2StartPos = xOwner.xTransform.v2Pos;
            Vector2 v2DirChange;
            if (xOwner.byAnimationDirection == 3)
            {
                v2DirChange = new Vector2(-4, -11);
            }
            else
            {
                v2DirChange = new Vector2(4, -11);
            }
            v2StartPos += v2DirChange;
            v2Target += new Vector2(0, v2DirChange.Y);
            v2WeaponThrowDir = SoG.Utility.Normalize(v2Target - v2StartPos);

            bHasWeapon = false;

            float fOffset = 3.0f;
            if (SoG.CAS.DifficultySetting > 1)
                fOffset = 4.0f;

		    SoG.TeddyFreddyWeaponThrow xProj = SoG.Program.game._EntityMaster_AddSpellInstance(iLocalSpellIDPool++, SoG.SpellCodex.SpellTypes._EnemySkill_TeddyFreddy_Throw, xOwner, v2StartPos) as SoG.TeddyFreddyWeaponThrow;
            xProj.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
            xProj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            xProj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = SoG.Utility.AddIntFlag(xProj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, 15);
            xProj.fZigZagHeightRadius = 54.0f;
            xProj.fZigZagInterval = fOffset;
		    xProj.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
		    xProj.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
		    xProj.xAttackPhasePlayer.xStats.fKnockBack = 20.0f;
            xProj.xAttackPhasePlayer.xStats.iBreakingPower = 2;
            xProj.fVelocity = 3 + SoG.CAS.DifficultySetting;
            xProj.v2TargetPos = v2Target;
		    xProj.xPersonWhoTakesIt = xTargetForWeaponThrow;

            xProj = SoG.Program.game._EntityMaster_AddSpellInstance(iLocalSpellIDPool++, SoG.SpellCodex.SpellTypes._EnemySkill_TeddyFreddy_Throw, xOwner, v2StartPos) as SoG.TeddyFreddyWeaponThrow;
            xProj.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
            xProj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            xProj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = SoG.Utility.AddIntFlag(xProj.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, 15);
            xProj.fZigZagHeightRadius = -54.0f;
            xProj.fZigZagInterval = fOffset;
            xProj.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xProj.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
            xProj.xAttackPhasePlayer.xStats.fKnockBack = 20.0f;
            xProj.xAttackPhasePlayer.xStats.iBreakingPower = 2;
            xProj.fVelocity = 3 + SoG.CAS.DifficultySetting;
            xProj.v2TargetPos = v2Target;
            xProj.xPersonWhoTakesIt = xTargetForWeaponThrow;
        }

        /// <summary>
        /// Always marks the weapon as held. On a client whose bagman state is 21 it skips the
        /// GotWeaponBack state and animation; elsewhere it plays 47 when facing direction 1 and 48
        /// otherwise.
        /// </summary>
        public void RetrieveTheWeapon()
        {
	        bHasWeapon = true;
            // Short-circuit evaluation means xBagman is read only on a client.
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client || xBagman.iTediFrediState != 21)
            {
	            enAction = Action.GotWeaponBack;
                iCounter = 0;

                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 47 : 48));
            }
        }

        /// <summary>
        /// Sends the brawler walking along Y to a new row; on arrival it waits in
        /// WaitingForThrowGoAhead.
        /// </summary>
        public void SetNewSidePosition(Vector2 v2Target)
        {
            enAction = Action.LookingForThrowPosition;
            v2TargetSidePosition = v2Target;
        }

        /// <summary>
        /// Starts the return jump toward the arena middle; OnUpdate waits for animation event 1 to
        /// show the shadow before the jump counter starts.
        /// </summary>
        public void GoBackIntoFight()
        {
            iCounter = 0;
            enAction = Action.GoingBackIntoFight;
            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 37 : 38));
            v2RandMoveDir = Vector2.Zero;
            // SlowDown changes speed and notifies clients only if the modifier is not already 0.8.
            SlowDown();
        }

        /// <summary>
        /// Walks straight to v2Pos at double speed under the same protections as a side jump. This
        /// speed is set directly, so no client instruction is sent for it.
        /// </summary>
        public void GoToSmokeBombPosition(Vector2 v2Pos)
        {
            this.xOwner.xBaseStats.fCurrentMoveSpeedMod = 2.0f;
            enAction = Action.GoToSmokeSpot;
            v2GoSmokeTarget = v2Pos;
            this.xOwner.xBaseStats.iKnockbackResistance = 100;
            this.xOwner.xTransform.v2SmoothPush = Vector2.Zero;
            xOwner.xBaseStats.bDeathImmune = true;
            xOwner.xBaseStats.fStasisModifier = 0.2f;
            SoG._Spells_StasisInstance.BreakStasisOnEnemy(xOwner);
        }

        /// <summary>
        /// Animation 60 is expected to fire event 12, which drops the smoke effect and moves the
        /// state to InSmoke.
        /// </summary>
        public void DoSmokeBomb()
        {
            xOwner.xRenderComponent.SwitchAnimation(60);
            enAction = Action.PrepareForSmoke;
            v2RandMoveDir = Vector2.Zero;
            SlowDown();
            iCounter = 0;
        }

	    /// <summary>
	    /// While in SuperSpinIndicator, OnUpdate returns early, so the brawler stands still while
	    /// the watcher fades the indicator from alpha 1 to 0 over iFadeTime ticks.
	    /// </summary>
	    public void DoSuperSpinIndicator(int iFadeTime)
	    {
		    enAction = Action.SuperSpinIndicator;
		    iCounter = 0;

            // RestartIfPlaying makes back-to-back calls replay the indicator from its first frame.
            this.xSuperSpinIndicator.xRenderComponent.AsAnimated().SwitchAnimation(0, SoG.Animation.CancelOptions.RestartIfPlaying);

		    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xSuperSpinIndicator.xRenderComponent, iFadeTime, 1.0f, 0.0f), true);

            this.xOwner.xBaseStats.bStasisImmune = true;
	    }

	    /// <summary>
	    /// Hides the indicator and, on a non-client only, spawns a circular damage spell of radius
	    /// fSpinAttackRadius at the owner. Clients only switch state, since the damage spell is
	    /// created by the non-client alone.
	    /// </summary>
	    public void DoSuperSpinAttack()
	    {
		    xSuperSpinIndicator.xRenderComponent.fAlpha = 0.0f;
		    enAction = Action.SuperSpin;
		    iCounter = 0;
		    v2RandMoveDir = Vector2.Zero;

		    if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
		    {
			    SoG._EnemySpells_ArbitraryCircularExplosion explosion = SoG.Program.game._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularDamage, xOwner, xOwner.xTransform.v2Pos) as SoG._EnemySpells_ArbitraryCircularExplosion;
			    explosion.xAttackPhasePlayer.xStats.iBreakingPower = 10;
                explosion.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
                // bKnockBackOwner is false, so the blast does not push the brawler itself.
                explosion.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
			    explosion.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                explosion.xAttackPhasePlayer.xStats.fKnockBack = 40.0f;
			    (explosion.xAttackPhasePlayer.lxCurrentColliders[0] as SoG.SphereCollider).fRadius = fSpinAttackRadius;
                (explosion.xAttackPhasePlayer.lxCurrentColliders[0] as SoG.SphereCollider).SetWarp(new Vector2(1.0f, 9.0f / 16.0f));
		    }
	    }

        /// <summary>
        /// Can bring back a killed brawler because the Reviving branch in OnUpdate runs before the
        /// bActive check. HP becomes half of max, truncated, so a max of 75 gives 37.
        /// </summary>
        public void Revive()
        {
            enAction = Action.Reviving;
            iCounter = 0;
            xOwner.xRenderComponent.SwitchAnimation(32);
            xOwner.xBaseStats.iHP = (int)(xOwner.xBaseStats.iMaxHP * 0.5f);
            xOwner.bDefeated = false;

		    // Code 100 makes InstructionsFromServer call Revive on the client as well.
		    SendClientInstruction(100);
        }

        /// <summary>
        /// Replays server transitions: 0 snaps to the smoke spot, 1 speeds up, 2 slows down, 100
        /// revives; other codes are ignored.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // The snap applies only if the client is still walking to the smoke spot, so a
                // client already past that state is not pulled back.
                if (this.enAction == Action.GoToSmokeSpot)
                {
                    xOwner.xRenderComponent.SwitchAnimation(6);
                    xOwner.xTransform.v2Pos = v2GoSmokeTarget;
                    enAction = Action.WaitingForSmokeGoAhead;
                }
            }
            else if (byInstructionID == 1)
                SpeedUp();
            else if (byInstructionID == 2)
                SlowDown();
            if (byInstructionID == 100)
            {
                Revive();
            }
        }

        /// <summary>
        /// Runs the same OnUpdate locally, then chooses who owns the position: in any scripted
        /// state the client stops taking server position and animation, and copies its own position
        /// into the server position; in Chilling it follows the server again.
        /// </summary>
        public override void OnClientUpdate()
        {
            // A local X below zero while the server X is positive snaps the transform to the
            // server position before simulating.
            if (xOwner.xTransform.v2Pos.X < 0.0f && xOwner.xTransform.v2ServerPos.X > 0)
                xOwner.xTransform.SetBoth(xOwner.xTransform.v2ServerPos);
            OnUpdate();
            if (enAction != Action.Chilling)
            {
                xOwner.bSyncNetworkPosition = false;
                xOwner.bSyncAnimationWithServer = false;
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
            }
            else
            {
                xOwner.bSyncNetworkPosition = true;
                xOwner.bSyncAnimationWithServer = true;
            }
        }

        /// <summary>
        /// If the player being watched leaves, the passive facing stance ends, since that stance
        /// reads xPlayerLockedOnto each tick.
        /// </summary>
        public override void PlayerRemovedFromPlay(SoG.WorldActor xActor)
        {
            if (xPlayerLockedOnto == xActor)
                iPassiveAction = 0;

            base.PlayerRemovedFromPlay(xActor);
        }

        /// <summary>
        /// Called every tick. Reviving comes first, then the inactive guard, first-time setup, the
        /// non-client startup wait, the scripted states, and finally the Chilling AI, which runs on
        /// a non-client only.
        /// </summary>
        public override void OnUpdate()
        {
            // Timeline: at tick 100 the brawler becomes solid, hittable and targetable with
            // animation 29; at tick 180 it is activated and returns to Chilling.
            if (enAction == Action.Reviving)
            {
                iCounter++;
                if (iCounter == 100)
                {
                    xOwner.xRenderComponent.SwitchAnimation(29);
                    xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.NonGhost);
                    xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                    xOwner.xBaseStats.bUntargetable = false;
                }
                if (iCounter == 180)
                {
                    this.bActive = true;
                    enAction = Action.Chilling;
                }
                return;
            }
            // While inactive, the server position tracks the local one so nothing is interpolated
            // back on reactivation.
            if (this.bActive == false)
            {
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                return;
            }
            // First active tick: forces aggro and samples the player count once.
            if (bInited == false)
            {
                this.bAggro = true;
                bInited = true;
                iNumberOfPlayers = SoG.Program.GetTheGame().dixPlayers.Count;
            }
            // The 90-tick wait uses iCounter, so it is counted only while this branch runs, and it
            // returns before any scripted state is advanced.
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client && !bStartupChill)
            {
                iCounter++;
                if (iCounter >= 90)
                    bStartupChill = true;
                return;
            }

            if (enAction == Action.SuperSpinIndicator)
            {
                return;
            }

            // Return jump: the direction is inverted relative to the side jump, so a brawler
            // parked on the small-X side moves toward larger X.
            if (enAction == Action.GoingBackIntoFight)
            {
                Vector2 v2Dir;
                if (v2TargetSidePosition.X < 390)
                    v2Dir = new Vector2(1.0f, 0);
                else
                    v2Dir = new Vector2(-1.0f, 0);

                if (enAction == Action.GoingBackIntoFight)
                {
                    // The counter advances only once it is above zero, and the shadow check below
                    // lifts it from 0 to 1, so the jump starts when animation event 1 shows the
                    // shadow.
                    int iJumpDuration = 30;
                    if (iCounter > 0)
                        iCounter++;

                    int iActualTime = iCounter;
                    float fCurrentPercent = iActualTime / (float)iJumpDuration;
                    // The result is clamped to zero or more and scaled by 15 (30 / 2 in integer
                    // math), so a value of 1 lifts the sprite 15 units.
                    fCurrentPercent = SoG.Utility.Percent_RealAndragrad(fCurrentPercent);
                    if (fCurrentPercent < 0.0f)
                        fCurrentPercent = 0.0f;
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = -fCurrentPercent * (iJumpDuration / 2);

                    if (xShadowRC.fAlpha > 0)
                    {
                        if (iCounter == 0)
                        {
                            iCounter++;
                        }
                        // At tick 26 the landing animation is chosen, provided the shadow is still
                        // visible.
                        if (iCounter == iJumpDuration - 4)
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(v2Dir.X > 0 ? 41 : 42));
                        }
                    }

                    // Movement covers ticks 1 to 33, that is 33 steps of 1.5 units, or 49.5 units
                    // sideways.
                    if (iCounter > 0 && iCounter < iJumpDuration + 4)
                    {
                        this.xOwner.xTransform.v2Pos += v2Dir * 1.5f;
                    }
                    // 0015 is the integer 15, so the landing finishes at tick 45. It undoes the
                    // protections that PrepareSideParty and GoToSmokeBombPosition applied, and
                    // resumes Chilling with a fresh counter.
                    if (iCounter == iJumpDuration + 0015)
                    {
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        this.xOwner.xBaseStats.iKnockbackResistance = -1;
                        xOwner.xBaseStats.bDeathImmune = false;
                        xOwner.xBaseStats.fStasisModifier = 1.0f;
                        enAction = Action.Chilling;
                        v2RandMoveDir = Vector2.Zero;
                        iCounter = 0;
                        xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                        xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);
                        xOwner.xBaseStats.bUntargetable = false;
                    }
                }
            }
            else if (enAction == Action.GotWeaponBack || enAction == Action.WaitingForThrowGoAhead)
            {
            }
            else
            {
                // Y-only walk to the catch row at movement speed, snapping onto the row once it is
                // within one step.
                if (enAction == Action.GoingToCatchSpot)
                {
                    {
                        Vector2 v2Dir;
                        if (xOwner.xTransform.v2Pos.Y >= v2TargetSidePosition.Y)
                            v2Dir = new Vector2(0, -1.0f);
                        else
                            v2Dir = new Vector2(0, 1.0f);

                        // Example: at speed 2 and 5 units away, the brawler steps 2, then 2, then
                        // snaps the final 1.
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, v2TargetSidePosition.Y) > xOwner.xBaseStats.fMovementSpeed)
                        {
                            xOwner.xTransform.v2Pos += v2Dir * xOwner.xBaseStats.fMovementSpeed;
                            if (bHasWeapon)
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X > 380 ? 11 : 9));
                            else
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(v2Dir.Y > 0 ? 35 : 33));
                        }
                        else
                        {
                            xOwner.xTransform.v2Pos.Y = v2TargetSidePosition.Y;
                            if (bHasWeapon)
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X > 380 ? 7 : 5));
                            else
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X > 380 ? 46 : 45));

                            enAction = Action.Throw;
                            // On a client the weapon may already be back; with bagman state 22 the
                            // brawler skips the throw and waits in GotWeaponBack.
                            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                            {
                                if (bHasWeapon && xBagman.iTediFrediState == 22)
                                {
                                    enAction = Action.GotWeaponBack;
                                }
                            }
                        }
                    }
                }
                else if (enAction == Action.LookingForThrowPosition)
                {
                    {
                        // Same Y-only walk as the catch spot, but arrival parks the brawler in
                        // WaitingForThrowGoAhead for an outside signal.
                        Vector2 v2Dir;
                        if (xOwner.xTransform.v2Pos.Y >= v2TargetSidePosition.Y)
                            v2Dir = new Vector2(0, -1.0f);
                        else
                            v2Dir = new Vector2(0, 1.0f);

                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, v2TargetSidePosition.Y) > xOwner.xBaseStats.fMovementSpeed)
                        {
                            xOwner.xTransform.v2Pos += v2Dir * xOwner.xBaseStats.fMovementSpeed;
                            if (bHasWeapon)
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X > 380 ? 11 : 9));
                            else
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(v2Dir.Y > 0 ? 35 : 33));
                        }
                        else
                        {
                            xOwner.xTransform.v2Pos.Y = v2TargetSidePosition.Y;
                            if (bHasWeapon)
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X > 380 ? 7 : 5));
                            else
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X > 380 ? 46 : 45));
                            enAction = Action.WaitingForThrowGoAhead;
                        }
                    }
                }
                else if (enAction == Action.JumpToSide || enAction == Action.InJump)
                {
                    // Side run: the brawler moves at its full (tripled) speed until X passes 230
                    // going toward smaller X, or 540 going toward larger X, then switches to the
                    // InJump timeline.
                    int iMinX = 230;
                    int iMaxX = 540;
                    Vector2 v2Dir;
                    if (v2TargetSidePosition.X < 390)
                        v2Dir = new Vector2(-1.0f, 0);
                    else
                        v2Dir = new Vector2(1.0f, 0);

                    // InJump repeats the return-jump timeline: it starts on the visible shadow,
                    // lands at tick 26 and finishes at tick 45, but it heads away from the middle
                    // and then walks to the throw row.
                    if (enAction == Action.InJump)
                    {
                        int iJumpDuration = 30;
                        if (iCounter > 0)
                            iCounter++;

                        int iActualTime = iCounter;
                        float fCurrentPercent = iActualTime / (float)iJumpDuration;
                        fCurrentPercent = SoG.Utility.Percent_RealAndragrad(fCurrentPercent);
                        if (fCurrentPercent < 0.0f)
                            fCurrentPercent = 0.0f;
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = -fCurrentPercent * (iJumpDuration / 2);

                        if (xShadowRC.fAlpha > 0)
                        {
                            if (iCounter == 0)
                            {
                                iCounter++;
                                // While airborne the brawler has no combat colliders and cannot be
                                // targeted; the return jump turns both back on.
                                xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                                xOwner.xBaseStats.bUntargetable = true;
                            }
                            if (iCounter == iJumpDuration - 4)
                            {
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(v2Dir.X > 0 ? 42 : 41));
                            }
                        }

                        if (iCounter > 0 && iCounter < iJumpDuration + 4)
                        {
                            this.xOwner.xTransform.v2Pos += v2Dir * 1.5f;
                        }
                        if (iCounter == iJumpDuration + 0015)
                        {
                            enAction = Action.LookingForThrowPosition;
                        }
                    }
                    else if (v2Dir.X > 0 && xOwner.xTransform.v2Pos.X < iMaxX || v2Dir.X <= 0 && xOwner.xTransform.v2Pos.X > iMinX)
                    {
                        this.xOwner.xTransform.v2Pos += v2Dir * xOwner.xBaseStats.fMovementSpeed;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(v2Dir.X > 0 ? 70 : 71));
                    }
                    else
                    {
                        // Animation 37 or 38 is expected to raise event 1 and show the shadow;
                        // with iCounter at 0 the jump waits for that event.
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(v2Dir.X > 0 ? 37 : 38));

                        enAction = Action.InJump;
                        iCounter = 0;
                    }
                }
                else if (enAction == Action.GoToSmokeSpot)
                {
                    // Straight-line walk; animation direction plus 8 selects the walking animation
                    // for the nearest facing.
                    if (Vector2.Distance(xOwner.xTransform.v2Pos, v2GoSmokeTarget) > xOwner.xBaseStats.fMovementSpeed)
                    {
                        Vector2 v2Dir = SoG.Utility.Normalize(v2GoSmokeTarget - xOwner.xTransform.v2Pos);
                        xOwner.xRenderComponent.SwitchAnimation(((ushort)(SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir) + 8)));
                        xOwner.xTransform.v2Pos += v2Dir * xOwner.xBaseStats.fMovementSpeed;
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(6);
                        xOwner.xTransform.v2Pos = v2GoSmokeTarget;
                        enAction = Action.WaitingForSmokeGoAhead;
                        // Clients get instruction 0 so that they snap to the same spot and state.
                        SendClientInstruction(0);
                    }
                }
            }
            // Chilling AI, on a non-client only: apply the current move, knock and downed counters
            // every tick, then re-decide every few ticks.
            if (enAction == Action.Chilling && SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                if (v2RandMoveDir != Vector2.Zero)
                {
                    float fMultAmount = 1.0f;
                    this.xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir * fMultAmount;
                }
                // The push runs against the facing from AnimationDirectionToVector2, one unit per
                // tick.
                if (iShieldKnockLol > 0)
                {
                    iShieldKnockLol--;
                    Vector2 v2Dir = SoG.Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                    this.xOwner.xTransform.v2Pos -= v2Dir;
                }
                if (iDowned > 0)
                {
                    iDowned--;
                    ushort iFaceAnimation = 12;
                    if (xOwner.byAnimationDirection == 3)
                        iFaceAnimation = 13;
                    if (iDowned == 0)
                        xOwner.xRenderComponent.SwitchAnimation(iFaceAnimation, SoG.Animation.CancelOptions.UseAnimationDefault);
                }

                // All three counters run every Chilling tick; iWannaCircleBaby can drop below
                // zero, which the later checks treat as expired.
                iCounter++;
                iNextHardUpdate--;
                iWannaCircleBaby--;

                // A decision is made only when the animation allows cancelling, so attack and
                // knock animations play out first.
                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                {
					// Passive stance: each tick the brawler faces where the target is believed to
					// be, using animation direction plus 4.
					if (iPassiveAction == 1)
					{
						Vector2 v2Dir = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
						v2Dir.Normalize();
						byte byDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir);
						xOwner.xRenderComponent.SwitchAnimation((ushort)(byDir + 4), SoG.Animation.CancelOptions.UseAnimationDefault);
                    }

                    if (iNextHardUpdate <= 0)
                    {
                        // The default gap between decisions is 10 ticks; the branches below may
                        // shorten it to 5 or 0, or lengthen it to 60 to 119.
                        iNextHardUpdate = 10;

                        SoG.Game1 xTheGame = SoG.Program.GetTheGame();
                        System.Random rRand = SoG.Program.GetTheGame().randomInLogic;

                        Rectangle recBounds = SoG.Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
                        float fViIPDist = 50000;

                        SoG.PlayerEntity xPlayerNearby = null;
                        // Chooses the nearest living player within fAggroDistance; without aggro,
                        // or with no such player, xPlayerNearby stays null.
                        if (bAggro)
                        {
                            foreach (SoG.PlayerView xPlayer in xTheGame.dixPlayers.Values)
                            {
                                if (xPlayer.xViewStats.bIsDead == false)
                                {
                                    float fDist = Vector2.Distance(xPlayer.xEntity.xTransform.v2Pos, this.xOwner.xTransform.v2Pos);
                                    if (fDist < fAggroDistance)
                                        if (fDist < fViIPDist)
                                        {
                                            xPlayerNearby = xPlayer.xEntity;
                                            fViIPDist = fDist;
                                        }
                                }
                            }
                        }

                        if (xPlayerNearby == null)
                        {
                            iWannaCircleBaby = 0;
                        }
                        if (xPlayerNearby != null)
                        {
                            xPlayerLockedOnto = xPlayerNearby;
                            if (iWannaCircleBaby == 0)
                            {
                                // A fresh circle timer of 60 to 289 ticks begins only when the old
                                // one is exactly 0, which is the value set when no player was
                                // near.
                                iWannaCircleBaby = 60 + rRand.Next(230);
                            }

                            fRotDir = 1;
                            if (rRand.Next(2) == 0)
                                fRotDir = -1;

                            {
                                // Resets the circling angle to the current bearing of the target
                                // on every decision.
                                Vector2 v2Dir = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
                                v2Dir.Normalize();
                                fCurrentRotation = (float)Math.Atan2(v2Dir.X, -v2Dir.Y);
                            }
                            {
                                float fDist = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), this.xOwner.xTransform.v2Pos);

                                // Hysteresis: the brawler speeds up at 80 or more, slows down at
                                // 50 or less, and keeps its speed in between, so it does not send
                                // client instructions every tick.
                                if (fDist >= 80)
                                {
                                    SpeedUp();
                                }
                                else if (fDist <= 50)
                                {
                                    SlowDown();
                                }
                            }

                            bool bDidAttack = false;
                            {
                                float fDist = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), this.xOwner.xTransform.v2Pos);
                                // Inside the attack band, an attack fires only when the brawler is
                                // lined up within 10 units on one axis. Y alignment is tried
                                // first: 17 if the target is at larger X, 19 otherwise. Then X
                                // alignment: 18 if the target is at larger Y, 16 otherwise.
                                if (fDist <= fFurthestAllowedDistance && fDist >= fMinAttackDistance)
                                {
                                    if (MathHelper.Distance(this.xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(0.4f).Y) < 10.0f)
                                    {
                                        if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
                                        {
                                            SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 17);
                                        }
                                        else
                                        {
                                            SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 19);
                                        }
                                        bDidAttack = true;
                                    }
                                    else if (MathHelper.Distance(this.xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.GetBelievedPosition(0.4f).X) < 10.0f)
                                    {
                                        if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.GetBelievedPosition(0.4f).Y)
                                        {
                                            SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 18);
                                        }
                                        else
                                        {
                                            SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 16);
                                        }
                                        bDidAttack = true;
                                    }

                                    {
                                        // This forces a decision on the next tick; when no attack
                                        // fired, the maneuvering below overwrites both values in
                                        // the same pass.
                                        v2RandMoveDir = Vector2.Zero;
                                        iNextHardUpdate = 0;
                                    }
                                }


                                if (!bDidAttack)
                                {
                                    Vector2 v2Dir = Vector2.Zero;
                                    // A held slot is dropped when the direction to the target has
                                    // the sign listed for that slot, and a new one is chosen
                                    // below.
                                    if (byEngageDir != 4)
                                    {
                                        v2Dir = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                                        if (byEngageDir == 0 && v2Dir.Y < 0 || byEngageDir == 1 && v2Dir.X > 0 || byEngageDir == 2 && v2Dir.Y > 0 || byEngageDir == 3 && v2Dir.X < 0)
                                        {
                                            byEngageDir = 4;
                                        }
                                    }
                                    // A partner on slot 0 or 2 makes this brawler pick 1 or 3 by
                                    // the sign of X, and a partner on 1 or 3 makes it pick 0 or 2
                                    // by the sign of Y. With no partner slot, a coin flip picks
                                    // the axis. Example: partner on 0 and target at smaller X
                                    // gives slot 1.
                                    if (byEngageDir == 4)
                                    {
                                        int iRand = rRand.Next(2);
                                        v2Dir = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                                        byte byOtherBotTarget = this.OtherBrawlerBotAttackDirection(xPlayerLockedOnto);
                                        if ((iRand == 0 && byOtherBotTarget != 3 && byOtherBotTarget != 1) || (byOtherBotTarget == 0 || byOtherBotTarget == 2))
                                        {
                                            if ((v2Dir.X < 0) || byOtherBotTarget == 3)
                                                byEngageDir = 1;
                                            else
                                                byEngageDir = 3;
                                        }
                                        else
                                        {
                                            if ((v2Dir.Y < 0) || byOtherBotTarget == 0)
                                                byEngageDir = 2;
                                            else
                                                byEngageDir = 0;
                                        }
                                    }

                                    if (iPassiveAction == 0)
                                    {
                                        // The rotation step of 0.1 radians is undone when the
                                        // resulting circle point lies more than 20 units from the
                                        // brawler.
                                        fCurrentRotation += fRotDir * 0.1f;
                                        iNextHardUpdate = 5;

                                        {
                                            Vector2 v2FaceDir = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
                                            v2FaceDir.Normalize();
                                            byte byDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2FaceDir);
                                            xOwner.xRenderComponent.SwitchAnimation((ushort)(byDir + 8), SoG.Animation.CancelOptions.UseAnimationDefault);
                                        }

                                        float fX = (float)Math.Cos(fCurrentRotation);
                                        float fZ = (float)Math.Sin(fCurrentRotation);
                                        v2TargetPos = xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(fX * fTargetDistance, fZ * fTargetDistance);
                                        if (Vector2.Distance(v2TargetPos, xOwner.xTransform.v2Pos) > 20.0f)
                                        {
                                            fCurrentRotation -= fRotDir * 0.1f;
                                        }

                                        // The movement target is the believed player position plus
                                        // 30 units along the engage slot, so partners approach
                                        // from different sides.
                                        v2RandMoveDir = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) + SoG.Utility.AnimationDirectionToVector2(byEngageDir) * 30 - xOwner.xTransform.v2Pos);
                                    }
                                    else
                                    {
                                        // Reaching here while passive ends the stance after its 60
                                        // to 119 tick wait and resumes maneuvering 10 ticks later.
                                        iNextHardUpdate = 10;
                                        iPassiveAction = 0;
                                    }
                                }
                                else
                                {
                                    fTargetDistance = 50.0f;
                                    // After an attack the circle timer depends on the player
                                    // count: 200 ticks with one player, 80 with four.
                                    iWannaCircleBaby = 240 - 40 * iNumberOfPlayers;
                                }

                                // A flip of the circling direction has a 1 in 50 chance per
                                // decision, but only after more than 600 ticks since the last
                                // flip.
                                if ((rRand.Next(50) == 0 && iLastDirectionChange + 600 < iCounter))
                                {
                                    fRotDir *= -1;
                                    iLastDirectionChange = iCounter;
                                }

                                // With an expired circle timer, the chance to tighten to 30 is 1
                                // in (5 minus players): 1 in 4 for one player, 1 in 2 for three.
                                if (iWannaCircleBaby <= 0 && rRand.Next(5 - iNumberOfPlayers) == 0)
                                {
                                    fTargetDistance = 30.0f;
                                }
                                // While the timer runs, the brawler enters the passive stance with
                                // a chance of 1 in (25 plus 3 per player), stops moving, and holds
                                // for 60 to 119 ticks.
                                if (iWannaCircleBaby > 0 && rRand.Next(25 + iNumberOfPlayers * 3) == 0)
                                {
                                    iPassiveAction = 1;
                                    v2RandMoveDir = Vector2.Zero;
                                    iNextHardUpdate = 60 + rRand.Next(60);
                                }
                            }
                        }
                        else
                        {
                            #region no players nearby
                            iNextHardUpdate = 10;

                            v2RandMoveDir = Vector2.Zero;

                            // With no player near, the brawler stops moving and switches to the
                            // animation numbered by its current facing direction.
                            xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection, SoG.Animation.CancelOptions.UseAnimationDefault);
                            #endregion
                        }
                    }
                }
                // Written every Chilling tick on a non-client so the position the server sends
                // matches the local one.
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
            }
        }

        /// <summary>
        /// Target of the smoke walk; InstructionsFromServer also snaps clients to it.
        /// </summary>
        Vector2 v2GoSmokeTarget = Vector2.Zero;

        /// <summary>
        /// Dispatches on the first value of the animation event. 0 throws, 1 and 2 show and hide
        /// the jump shadow, 3 returns to Chilling, 4 and 5 play the regular or super throw sound,
        /// 10 and 11 toggle full invulnerability, and 12 drops a smoke bomb.
        /// </summary>
        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                ThrowTheWeapon(v2WeaponThrowTarget);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Showing the shadow is also what starts the jump counters in OnUpdate; the offset
                // is (4, 3) when facing direction 1 and (6, 3) otherwise.
                xShadowRC.fAlpha = 1.0f;
                if (xOwner.byAnimationDirection == 1)
                    xShadowRC.v2Offset = new Vector2(4, 3);
                else
                    xShadowRC.v2Offset = new Vector2(6, 3);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                xShadowRC.fAlpha = 0.0f;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // Lets any animation end a scripted state and hand control back to the roaming AI.
                enAction = Action.Chilling;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                if (this.enAction != Action.SuperThrow)
                {
                    SoG.Program.game.xSoundSystem.PlayCue("ThrowSword", xOwner.xTransform);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                if (this.enAction == Action.SuperThrow)
                {
                    SoG.Program.game.xSoundSystem.PlayCue("SuperThrowSword", xOwner.xTransform);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10)
            {
                // Turns off every collider group, including movement, and sets both untargetable
                // and ultimate guard; event 11 restores all three.
                xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                xOwner.xBaseStats.bUntargetable = true;
                xOwner.xBaseStats.bUltimateGuard = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 11)
            {
                xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                xOwner.xBaseStats.bUntargetable = false;
                xOwner.xBaseStats.bUltimateGuard = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 12)
            {
                // The smoke effect is added to the bagman's list, and the state moves to InSmoke.
                xBagman.lxSmokeBombs.Add(SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_SmokeBombMid)));
                enAction = Action.InSmoke;
            }
        }

        /// <summary>
        /// Replaces default death handling with Kill, leaving the brawler on the field so that
        /// Revive can restore it.
        /// </summary>
        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            Kill();
        }

        /// <summary>
        /// Sets the speed modifier to 3 without notifying clients, unlike SpeedUp and SlowDown.
        /// </summary>
        public void UltraSpeed()
        {
            this.xOwner.xBaseStats.fCurrentMoveSpeedMod = 3.0f;
        }

        /// <summary>
        /// The equality check sends client instruction 1 only on a real change; comparing against
        /// the same literal that is stored keeps the float check exact.
        /// </summary>
        public void SpeedUp()
        {
            if (this.xOwner.xBaseStats.fCurrentMoveSpeedMod != 1.5f)
            {
                xOwner.xBaseStats.fCurrentMoveSpeedMod = 1.5f;
                SendClientInstruction(1);
            }
        }

        public void SlowDown()
        {
            if (this.xOwner.xBaseStats.fCurrentMoveSpeedMod != 0.8f)
            {
                xOwner.xBaseStats.fCurrentMoveSpeedMod = 0.8f;
                SendClientInstruction(2);
            }
        }

        /// <summary>
        /// Reports the death to the bagman if one is set, then makes the brawler a defeated,
        /// untargetable ghost: its movement collider is moved from movement to ghost registration,
        /// combat is turned off, and it plays animation 20. Clearing bActive stops the AI, while
        /// OnUpdate still handles Reviving.
        /// </summary>
        public void Kill()
        {
            if (this.xBagman != null)
            {
                this.xBagman.TeddyOrFreddyDied();
            }
            this.xOwner.bDefeated = true;
            SoG.Program.GetTheGame().xCollisionMaster.UnregisterMovementCollider(this.xOwner.xCollisionComponent.xMovementCollider);
            SoG.Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(this.xOwner.xCollisionComponent.xMovementCollider);
            this.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            xOwner.xBaseStats.bUntargetable = true;
            bActive = false;
            this.xOwner.xRenderComponent.SwitchAnimation(20, SoG.Animation.CancelOptions.UseAnimationDefault);
        }

        /// <summary>
        /// After the base hit handling, any hit forces a decision on the next tick, sets aggro,
        /// cancels the downed and shield-knock counters, starts a 180-tick circle timer and ends
        /// the startup wait.
        /// </summary>
        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            v2RandMoveDir = Vector2.Zero;
            iNextHardUpdate = 0;
            bAggro = true;
            iDowned = 0;
            iShieldKnockLol = 0;
            iWannaCircleBaby = 180;
            bStartupChill = true;
        }

        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            base.OnAttackHit(xAtColData, xBaseStats);

            // When this brawler's attack is blocked by a shield, the animation numbered by its
            // current direction plus 22 is played.
            if (xAtColData.bShielded)
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection + 22), SoG.Animation.CancelOptions.UseAnimationDefault);
        }
	}
}
