/*
 * Drives a ghost enemy that stays mostly invisible, circles a chosen target, then fades in to
 * lunge horizontally and leaves ectoplasm slime behind. OnUpdate makes the game decisions:
 * targeting, circling, attacking, wandering and timed fade-outs. OnClientUpdate, enabled by
 * bRunClientUpdate, only steps the fade, laughs and times animation recovery. The two sides stay
 * in step through numbered instructions: SendClientInstruction(n) on one side is handled by
 * InstructionsFromServer case n on the other, with codes 1 to 5 sent in the shown code. Animation
 * callbacks feed the same state through codes read from afAlterableValues[0]. Shared fields such
 * as iFadeCounter, fTheoreticalAlpha, bIsInvisible, iCounter and iLastOffensiveAction carry the
 * fade and attack timing between frames.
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
    /// The ghost moves between an optional portal-spawning phase, an invisible circling phase and a
    /// briefly visible attack phase. Passive ghosts skip the attack phase and wander while toggling
    /// their fade.
    /// </summary>
    public class HauntieAI : EnemyBehaviour
    {
        #region Members
        /// <summary>
        /// Point on a circle of radius fTargetDistance around the locked target, recomputed at each
        /// circling decision; the ghost steers toward it.
        /// </summary>
        private Vector2 v2TargetPos = Vector2.Zero;
        /// <summary>
        /// Logic frame count; it only advances after the spawning check in OnUpdate, so it stands
        /// still while spawning. It is compared with iLastOffensiveAction to time fade-outs.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Frames until the next targeting and steering decision. Animation callback code 0 sets it
        /// to 0 to force a decision early.
        /// </summary>
        private int iNextHardUpdate;
        /// <summary>
        /// Circling angle in radians. It is seeded from the direction to the target when a target
        /// is locked, and moves 0.15 per circling decision in the direction of fRotDir.
        /// </summary>
        public float fCurrentRotation;
        /// <summary>
        /// Circling radius: 62 normally, raised to 120 after an attack until iHoldYourHorses
        /// reaches 0.
        /// </summary>
        private float fTargetDistance = 62;
        private bool bInited;
        public int iCurrentAggroJumps;
        public int iMaxAggroJumps = 5;
        /// <summary>
        /// Value of iCounter at the last attack. Fade-out begins once iCounter passes this by
        /// iMinimumCounterToFade, so raising it postpones the fade.
        /// </summary>
        public int iLastOffensiveAction;
        /// <summary>
        /// Random unit direction, re-rolled every 40 frames of the post-attack cooldown;
        /// v2RandMoveDir drifts toward it.
        /// </summary>
        private Vector2 v2WantDirection;
        /// <summary>
        /// Upper distance for starting an attack and for letting a taunt source take over
        /// targeting. It is 200 by default and 1000 in rogue-like mode or after MakeAgressive.
        /// </summary>
        public float fFurthestAllowedDistance = 200;
        private float fMinAttackDistance = 20;
        /// <summary>
        /// Circling direction, +1 or -1, chosen at random each time a new target is locked.
        /// </summary>
        private int fRotDir = 1;
        /// <summary>
        /// When set, the ghost never fades out on the timer, never laughs and never attacks; it
        /// only wanders.
        /// </summary>
        public bool bPassive;
        /// <summary>
        /// True once a fade-out has fully finished. Attacks may only start while this is true.
        /// </summary>
        public bool bIsInvisible = true;
        /// <summary>
        /// Frames until the next laugh sound cue.
        /// </summary>
        private int iLaughCounter;
        /// <summary>
        /// Target of the current lunge. It is read when the attack ends to choose the recovery
        /// animation, then cleared.
        /// </summary>
        private SoG.WorldActor v2TargetAttacked;
        /// <summary>
        /// Logical opacity from 0 to 1, stepped by UpdateFade. It is kept apart from the render
        /// alpha because the render alpha is not written while the local player is in twilight
        /// mode.
        /// </summary>
        private float fTheoreticalAlpha = 0;
        /// <summary>
        /// Counts every update from creation, spawning included. At 84 (60 + 24) the spawning
        /// animation 200 starts, and it also paces slime drops.
        /// </summary>
        private int iExistCounter;
        /// <summary>
        /// Frames spent in attack animations 8 to 11. Callback code 1 resets it, and past 24 the
        /// recovery animation is chosen.
        /// </summary>
        private int iTimeInAttack = 0;
        /// <summary>
        /// Post-attack cooldown, set to 120 and decremented every update without a floor. While it
        /// is positive the movement direction drifts, and when it hits exactly 0 the circling
        /// radius returns to 62.
        /// </summary>
        private int iHoldYourHorses;
        /// <summary>
        /// Frames left to circle before an attack is allowed. Losing all targets resets it to 0.
        /// </summary>
        private int iWannaCircleBaby;
        public bool bIsSpawning = false;
        /// <summary>
        /// Portal effect created for a portal spawn. Each path that scales it out also sets this to
        /// null, so the effect is handed to a watcher only once.
        /// </summary>
        public SortedAnimated xSpawnCircle;
        /// <summary>
        /// Fade direction: -1 fading out, 1 fading in, 0 idle.
        /// </summary>
        private int iFadeCounter;
        /// <summary>
        /// Client-side countdown. Server animation sync is turned back on on the frame it reaches
        /// 0.
        /// </summary>
        private int iRestoreAnimationSyncIn = 0;
        /// <summary>
        /// Current movement direction, a unit vector or zero. It is applied every update scaled by
        /// movement speed, independent of decision frames; zero means stand still.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        #endregion

        public HauntieAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            this.bRunClientUpdate = true;
            // Next(300) gives 0 to 299, so the first laugh comes after 120 to 419 frames.
            this.iLaughCounter = Program.GetTheGame().randomInLogic.Next(300) + 120;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fFurthestAllowedDistance = 1000;
            }
        }

        #region IBEHAVIOUR_CODE
        /// <summary>
        /// Registers the ghost and its renderer with twilight control. Because the ghost starts
        /// invisible at alpha 0, it is forced fully visible if the local player is already in
        /// twilight.
        /// </summary>
        public override void OnCreation()
        {
            Program.game.xEntityMaster.xTwilightControl.lxAffectedThings.Add(xOwner);
            Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(xOwner.xRenderComponent);
            if (CAS.LocalPlayer.xEntity.bInTwilightMode)
            {
                xOwner.xRenderComponent.fAlpha = 1f;
            }
        }
        /// <summary>
        /// A first value of 0 marks a spawn from a portal. The ghost becomes non-colliding,
        /// untargetable and ghost-moving, gets a spawn circle effect, and plays animation 205. Any
        /// other values leave the normal spawn untouched.
        /// </summary>
        public override void SpecialConditionsOnSpawn(params float[] afValues)
        {
            if (afValues.Length > 0 && afValues[0] == 0)
            {
                bIsSpawning = true;
                iCounter = 0;

                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

                xOwner.xBaseStats.bUntargetable = true;
                xOwner.xBaseStats.bUntargetableForNonTwilight = true;

                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement,
                    CollisionComponent.ColliderProperty.Ghost);

                Dictionary<ushort, Animation> anims = new Dictionary<ushort, Animation>();

                // Animation 0 raises the class event "Hauntie_SpawnFromPortal" at frame 11 and
                // chains into animation 1 at its end. Animation 1 jumps to frame 25 at its start
                // and replays itself at its end.
                anims[0] = new Animation(0, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Spawn/SpawnCircle"),
                    new Vector2(13, 6), 4, 24, 26, 13, 0, 0, 21,
                    Animation.LoopSettings.LoopAll, Animation.CancelOptions.UseAnimationDefault, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 11), new AnimInsEvent(AnimInsEvent.EventType.CLASSEVENT, "Hauntie_SpawnFromPortal", 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)));

                anims[1] = new Animation(1, 1,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Spawn/SpawnCircle"),
                    new Vector2(13, 6), 4, 42, 26, 13, 0, 0, 21,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 25)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)));

                // The circle's sprite sheet is moved into the twilight texture slot, and the
                // normal slot is given RenderMaster.txNullTex_ForceRender.
                anims[0].txTwilightTexture = anims[0].txTexture;
                anims[1].txTwilightTexture = anims[1].txTexture;
                anims[0].txTexture = anims[1].txTexture = RenderMaster.txNullTex_ForceRender;

                xSpawnCircle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 2, anims));
                // Kept alive after its animations; it is removed later through a
                // ScaleOutRenderComponent watcher.
                xSpawnCircle.bDestroyAtEnd = false;
                xSpawnCircle.xRenderComponent.v2OffsetRenderPos.Y = 0;
                xSpawnCircle.xRenderComponent.fVirtualHeight = -20;
                
                // Server animation sync is turned off so animation 205 is not overridden. Callback
                // code 5 or the iRestoreAnimationSyncIn countdown turns it back on, and OnUpdate's
                // first-frame setup skips its random animation while 205 is active.
                xOwner.bSyncAnimationWithServer = false;
                xOwner.xRenderComponent.SwitchAnimation(205);
            }
        }
        public override void MakeAgressive()
        {
            // Widens the attack and taunt range to the rogue-like value.
            fFurthestAllowedDistance = 1000;
        }
        /// <summary>
        /// Moves only in animations 0 to 7 and only on rendered frames 1 to 5, as checked by
        /// Utility.IsWithinRange. Movement is therefore tied to the walk animation's frames.
        /// </summary>
        public void Move(Vector2 v2MoveDir)
        {
            if (xOwner.xRenderComponent.GetCurrentAnimation().iID > 7) //Dash, etc.
            {
                return;
            }

            int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

            if (Utility.IsWithinRange(iFrame, 1, 5))
            {
                xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
            }
        }
        /// <summary>
        /// Called when the ghost's own attack lands. An unshielded hit spawns an impact effect that
        /// follows the victim's transform, 10 units up and raised by the ghost's height. A shielded
        /// hit plays a recoil animation and postpones the fade-out.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xEdith = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEdith.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEdith.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEdith.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else
            {
                if (xOwner.byAnimationDirection == 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                }

                // Adding 30 delays the timed fade-out by 30 frames.
                iLastOffensiveAction += 30;

                if (xBaseStats.PerfectGuardDeflectionActive)
                {
                    // A perfect guard schedules the fade-out 80 frames from now, at the earliest.
                    // For example, with iMinimumCounterToFade 60, fading starts after 140 frames,
                    // and FadeIn keeps the ghost exposed meanwhile.
                    iLastOffensiveAction = iCounter + 80;

                    FadeIn();
                }
            }
        }
        /// <summary>
        /// Spawns six slime particles from 3 units above the ghost. Each gets a random direction, a
        /// speed of 0.5 to 2.5, a lifetime of 35 to 59 frames, and an animation speed of 0.7 to
        /// 1.3; lifetime and animation speed come from the same roll. Nothing is spawned when
        /// effects are off.
        /// </summary>
        public void AddHitEffect()
        {
            if (!Program.game.bEffectsOn)
            {
                return;
            }

            Random rng = Program.GetTheGame().randomInVisual;
            Vector2 v2CenterPos = xOwner.xTransform.v2Pos + new Vector2(0, -3);

            for (int i = 0; i < 6; ++i)
            {
                Vector2 v2Direction = new Vector2(-1 + (float)rng.NextDouble() * 2, -1 + (float)rng.NextDouble() * 2);
                // Guards against a zero vector before Normalize, which cannot give a unit length
                // for zero.
                if (v2Direction == Vector2.Zero)
                {
                    v2Direction = new Vector2(1, 0);
                }
                v2Direction.Normalize();
                float fRand = (float)rng.NextDouble();
                SortedAnimated efLinger = Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(v2CenterPos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle,
                        v2Direction * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2),
                        35 + (int)(25 * fRand), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                efLinger.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                (efLinger.xRenderComponent as SoG.AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fRand * 0.6f;
            }
        }
        /// <summary>
        /// Client side of the instruction codes: 0 hit particles, 1 fade out, 2 fade in, 3 resume
        /// sync, 4 mirror a slime drop, 5 end spawning.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.AddHitEffect();
            }
            else if (byInstructionID == 1)
            {
                FadeOut();
            }
            else if (byInstructionID == 2)
            {
                FadeIn();
            }
            else if (byInstructionID == 3)
            {
                // Animation sync returns after 30 frames plus the client's network delay, so a
                // late server animation does not cut short the local one.
                iRestoreAnimationSyncIn = 30 + CAS.ClientDelayInFrames;
                xOwner.bSyncNetworkPosition = true;
            }
            else if (byInstructionID == 4)
            {
                // The parameters follow the order sent by the server: spell id, offset X, offset
                // Y, lifetime. Reusing the server's id lets both sides refer to the same spell
                // instance.
                ushort newId = (ushort)afParams[0];
                Vector2 offset = new Vector2(afParams[1], afParams[2]);
                Vector2 attackedPos = xOwner.xTransform.v2Pos;

                _EnemySpells_HauntieEctoplasmDrop sp = (_EnemySpells_HauntieEctoplasmDrop)Program.game._EntityMaster_AddSpellInstance(
                    newId,
                    SpellCodex.SpellTypes.Slime_Hauntie, xOwner, attackedPos);
                sp.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 3f;
                sp.iSlimeSurviveTime = (int)afParams[3];
                sp.xOwnerHauntie = xOwner;
                sp.bSendNetworkUpdates = false;
                // The slime shares the ghost's transform and uses the offset only for drawing, so
                // it moves with the ghost.
                sp.xTransform = sp.xRenderComponent.xTransform = xOwner.xTransform;
                sp.xRenderComponent.v2OffsetRenderPos = offset;
            }
            else if (byInstructionID == 5)
            {
                // Colliders come back only if spawning was still in progress, so a repeated
                // instruction 5 does not reactivate them a second time.
                if (bIsSpawning)
                {
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                }
                bIsSpawning = false;

                if (xSpawnCircle != null)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xSpawnCircle.xRenderComponent, 12, 1f, false, 16, xSpawnCircle));
                    xSpawnCircle = null;
                }
            }
        }
        /// <summary>
        /// On the server, any hit engages the ghost. A hit during spawning cuts the spawn short,
        /// tells clients with instruction 5 and scales out the portal circle.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                bEngaged = true;
            }
            if (bIsSpawning)
            {
                bIsSpawning = false;

                SendClientInstruction(5);

                if (xSpawnCircle != null)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xSpawnCircle.xRenderComponent, 12, 1f, false, 16, xSpawnCircle));
                    xSpawnCircle = null;
                }
            }
        }
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            // Locks straight onto the taunt source so the next decision circles it without a
            // nearest-target search.
            xPlayerLockedOnto = xTauntSource;
        }
        /// <summary>
        /// Steps fTheoreticalAlpha by 0.05 per call in the direction of iFadeCounter, so a full
        /// fade takes about 20 calls. A finished fade-out leaves the ghost invisible with speed
        /// 1.5. A finished fade-in restores combat colliders, solid movement and targetability, and
        /// drops the speed to 0.5.
        /// </summary>
        public void UpdateFade()
        {
            if (iFadeCounter < 0)
            {
                float fNewAlpha = fTheoreticalAlpha - 0.05f;

                if (fNewAlpha < 0)
                {
                    iFadeCounter = 0;
                    fNewAlpha = 0;
                    bIsInvisible = true;
                    xOwner.xBaseStats.fMovementSpeed = 1.5f;
                }

                fTheoreticalAlpha = fNewAlpha;

                if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
                {
                    xOwner.xRenderComponent.fAlpha = fTheoreticalAlpha;
                }
            }
            else if (iFadeCounter > 0)
            {
                float fNewAlpha = fTheoreticalAlpha + 0.05f;

                // The finish runs on the step that would pass 1, not the step that reaches it,
                // then clamps the value to 1.
                if (fNewAlpha > 1f)
                {
                    iFadeCounter = 0;
                    fNewAlpha = 1f;
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement,
                        CollisionComponent.ColliderProperty.NonGhost);
                    bIsInvisible = false;
                    xOwner.xBaseStats.bUntargetableForNonTwilight = false;
                    xOwner.xBaseStats.fMovementSpeed = 0.5f;
                }

                fTheoreticalAlpha = fNewAlpha;

                if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
                {
                    xOwner.xRenderComponent.fAlpha = fTheoreticalAlpha;
                }
            }
        }
        /// <summary>
        /// Starts fading locally and sends instruction 1 so clients fade too.
        /// </summary>
        public void FadeOut()
        {
            _FadeOut();
            SendClientInstruction(1);
        }
        /// <summary>
        /// Combat colliders, solid movement and targetability are dropped as soon as a fade-out
        /// starts. A fade-in restores them only once it is fully opaque.
        /// </summary>
        private void _FadeOut()
        {
            iFadeCounter = -1;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement,
                        CollisionComponent.ColliderProperty.Ghost);
            xOwner.xBaseStats.bUntargetableForNonTwilight = true;
        }
        /// <summary>
        /// Starts fading in locally and sends instruction 2 so clients follow.
        /// </summary>
        public void FadeIn()
        {
            _FadeIn();
            SendClientInstruction(2);
        }
        private void _FadeIn()
        {
            iFadeCounter = 1;
        }
        /// <summary>
        /// Leaving twilight while visible forces full alpha and removes any fade-out watcher on the
        /// renderer, so the ghost does not dim.
        /// </summary>
        public override void OnTwilightShift(bool bIntoTwilight)
        {
            if (!bIntoTwilight && !bIsInvisible)
            {
                xOwner.xRenderComponent.fAlpha = 1f;
                Watchers.FadeOutRenderComponent.FindAndDestroy(xOwner.xRenderComponent);
            }
        }
        /// <summary>
        /// Dispatches on the code in the event's first value; codes 0 to 7 each have their own
        /// branch and others are ignored.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                iNextHardUpdate = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // The attack animation id is 8 plus the facing direction, which keeps the attack
                // within animations 8 to 11.
                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(8 + xOwner.byAnimationDirection));

                //Clear those signals, after having made prep for sway
                xOwner.liNetwork_AnimationRestartSignals.Clear();

                iTimeInAttack = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // Tells clients to resume position sync and restore animation sync after their
                // delay.
                SendClientInstruction(3);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                // Elites skip this drop because OnUpdate already drops slime for them on a timer.
                if (bIsElite)
                {
                    return;
                }
                //Only server can send signals.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The offset spans X from -11 to 10 and Y from -1 to 2 around the ghost. The
                    // same values are sent to clients with instruction 4.
                    Vector2 offset = new Vector2(-11 + CAS.RandomInLogic.Next(22), -1 + CAS.RandomInLogic.Next(4));
                    Vector2 attackedPos = xOwner.xTransform.v2Pos;

                    _EnemySpells_HauntieEctoplasmDrop sp = (_EnemySpells_HauntieEctoplasmDrop)Program.game._EntityMaster_AddSpellInstance(
                        SpellCodex.SpellTypes.Slime_Hauntie, xOwner, attackedPos);
                    sp.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 3f;
                    sp.iSlimeSurviveTime = 300;
                    sp.xOwnerHauntie = xOwner;
                    sp.bSendNetworkUpdates = false;
                    sp.xTransform = sp.xRenderComponent.xTransform = xOwner.xTransform;
                    sp.xRenderComponent.v2OffsetRenderPos = offset;

                    SendClientInstruction(4, sp.iID, offset.X, offset.Y, sp.iSlimeSurviveTime);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                xOwner.bSyncAnimationWithServer = true;
                xOwner.bSyncNetworkPosition = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 6)
            {
                // Ends the portal spawn: the ghost becomes targetable and the circle scales out.
                // The 12-frame sync countdown is only decremented in OnClientUpdate.
                xOwner.xBaseStats.bUntargetable = false;
                iRestoreAnimationSyncIn = 12;

                if (xSpawnCircle != null)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xSpawnCircle.xRenderComponent, 12, 1f, false, 16, xSpawnCircle));
                    xSpawnCircle = null;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 7)
            {
                bIsSpawning = false;
            }
        }
        /// <summary>
        /// Client-side frame step. The fade always advances; laughing and attack recovery wait
        /// until spawning ends.
        /// </summary>
        public override void OnClientUpdate()
        {
            UpdateFade();

            if (bIsSpawning)
            {
                iExistCounter++;

                // Animation 200 starts at exist frame 84, matching the timing in OnUpdate.
                if (iExistCounter == 60 + 24)
                {
                    xOwner.xRenderComponent.SwitchAnimation(200);
                }

                return;
            }
            else
            {
                --iLaughCounter;
                if (iLaughCounter <= 0 && !bPassive)
                {
                    // Client laugh intervals are 120 to 419 frames, while OnUpdate uses 240 to
                    // 419.
                    iLaughCounter = Program.GetTheGame().randomInLogic.Next(300) + 120;
                    Program.game.xSoundSystem.PlayCue("Ghost_Laugh", xOwner, false);
                }
            }
            // The post-decrement makes this true only when the value was 1 and becomes 0. For
            // example, a value of 12 re-enables sync on the 12th call; negative values keep
            // counting down harmlessly.
            if (iRestoreAnimationSyncIn-- > 0 && iRestoreAnimationSyncIn == 0)
            {
                xOwner.bSyncAnimationWithServer = true;
            }

            // After 24 frames in an attack, recovery is chosen by whether the current animation
            // allows animation movement: 14 or 15 if so, otherwise 12 or 13, by facing.
            if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11))
            {
                iTimeInAttack++;

                if (iTimeInAttack > 24)
                {
                    if (!xOwner.xRenderComponent.GetCurrentAnimation().bDisableAnimationMovement)
                    {
                        if (xOwner.byAnimationDirection == 1)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(14, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(15, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                    else
                    {
                        if (xOwner.byAnimationDirection == 1)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Game-side frame step, in this order: collider setup, timed fade-out, fade step, spawn
        /// wait, drift movement, slime drops, attack recovery, counters, and a decision when one is
        /// due.
        /// </summary>
        public override void OnUpdate()
        {
            // Every frame, hitbox collider 1 is forced active with only the NonPassThruBarrier
            // layer, even before the destruction check.
            Collider a = xOwner.xCollisionComponent.lxHitboxColliders[1];
            a.ibitLayers = Utility.CreateIntMask(new int[] { (int)ColliderLayer.NonPassThruBarrier });
            a.bIsActive = true;
            //If murdered in cutscene
            if (xOwner.bToBeDestroyed)
            {
                return;
            }

            iExistCounter++;

            if (!bInited)
            {
                if (xOwner.xRenderComponent.iActiveAnimation != 205)
                {
                    // The first update picks a random starting animation from 0 to 3, unless the
                    // portal spawn animation 205 is playing.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)Program.GetTheGame().randomInLogic.Next(4), Animation.CancelOptions.UseAnimationDefault);
                }
                bInited = true;
            }

            // Fade-out delay shrinks with difficulty and never falls below 30. Difficulty 2 gives
            // 60 frames; difficulty 4 gives 20, which is clamped to 30.
            int iMinimumCounterToFade = MathHelper.Max(100 - CAS.DifficultySetting * 20, 30);

            if (xOwner.enType == EnemyCodex.EnemyTypes.Ghosty)
            {
                // Ghosty uses a longer delay with a floor of 45, and elites lose 45 more. For
                // example, difficulty 2 elite gives 140 - 30 - 45 = 65.
                iMinimumCounterToFade = MathHelper.Max(140 - CAS.DifficultySetting * 15 - (bIsElite == true ? 45 : 0), 45);
            }

            if (!bPassive && !bIsInvisible && iFadeCounter == 0 && iLastOffensiveAction + iMinimumCounterToFade < iCounter)
            {
                FadeOut();
            }

            Random rand = Program.GetTheGame().randomInLogic;

            // The fade advances before the spawn check, so a fade in progress continues while
            // spawning.
            UpdateFade();

            if (bIsSpawning)
            {
                if (iExistCounter == 60 + 24)
                {
                    xOwner.xRenderComponent.SwitchAnimation(200);
                }

                return;
            }
            else
            {
                --iLaughCounter;
                if (iLaughCounter <= 0 && !bPassive)
                {
                    iLaughCounter = Program.GetTheGame().randomInLogic.Next(180) + 240;
                    Program.game.xSoundSystem.PlayCue("Ghost_Laugh", xOwner, false);
                }
            }

            #region ORIENT_MOVE
            // Movement applies every frame. During the post-attack cooldown the direction is
            // re-rolled at 120, 80 and 40, and v2RandMoveDir moves 3% toward it per frame, giving
            // a wavering retreat.
            if (v2RandMoveDir != Vector2.Zero)
            {
                if (iHoldYourHorses > 0)
                {
                    if (iHoldYourHorses % 40 == 0)
                    {
                        v2WantDirection = new Vector2((float)rand.NextDouble() * 2 - 1, (float)rand.NextDouble() * 2 - 1);
                        v2WantDirection.Normalize();
                    }

                    v2RandMoveDir = Vector2.Lerp(v2RandMoveDir, v2WantDirection, 0.03f);
                }

                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
            }

            //Don't attack if non damaging
            if (xOwner.enType != EnemyCodex.EnemyTypes.Ghosty)
            {
                // Non-clients drop slime every 6 frames while attacking. Elites drop every 12
                // frames at all times, attacking or not.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11) || bIsElite) //8-11 are attacks
                {
                    int iWhen = bIsElite == true ? 12 : 6;
                    if (iExistCounter % iWhen == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Vector2 offset = new Vector2(-11 + CAS.RandomInLogic.Next(22), -1 + CAS.RandomInLogic.Next(4));
                        Vector2 attackedPos = xOwner.xTransform.v2Pos;

                        _EnemySpells_HauntieEctoplasmDrop sp = (_EnemySpells_HauntieEctoplasmDrop)Program.game._EntityMaster_AddSpellInstance(
                            SpellCodex.SpellTypes.Slime_Hauntie, xOwner, attackedPos);
                        sp.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 3f;
                        sp.iSlimeSurviveTime = 300;
                        sp.xOwnerHauntie = xOwner;
                        sp.bSendNetworkUpdates = false;
                        sp.xTransform = sp.xRenderComponent.xTransform = xOwner.xTransform;
                        sp.xRenderComponent.v2OffsetRenderPos = offset;

                        SendClientInstruction(4, sp.iID, offset.X, offset.Y, sp.iSlimeSurviveTime);
                    }
                }
            }

            // After 24 frames of attack, the recovery animation depends on facing and on whether
            // the lunge target is now behind: 14 or 15 if behind, otherwise 12 or 13. It then
            // starts a 120-frame cooldown with a 120 circling radius.
            if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11))
            {
                iTimeInAttack++;

                if (iTimeInAttack > 24)
                {
                    if (xOwner.byAnimationDirection == 1)
                    {
                        if (v2TargetAttacked != null && v2TargetAttacked.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                            xOwner.xRenderComponent.SwitchAnimation(14, Animation.CancelOptions.IgnoreIfPlaying);
                        else
                            xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        if (v2TargetAttacked != null && v2TargetAttacked.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X)
                            xOwner.xRenderComponent.SwitchAnimation(15, Animation.CancelOptions.IgnoreIfPlaying);
                        else
                            xOwner.xRenderComponent.SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                    }

                    v2TargetAttacked = null;
                    iHoldYourHorses = 120;
                    fTargetDistance = 120;
                }
            }

            iCounter++;
            iHoldYourHorses--;

            // The radius resets only on the exact frame the cooldown reaches 0.
            if (iHoldYourHorses == 0)
            {
                fTargetDistance = 62;
            }

            iNextHardUpdate--;
            iWannaCircleBaby--;

            // Decisions wait for a move-cancellable animation. Each branch may override the
            // default 10-frame wait.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0)
            {
                iNextHardUpdate = 10;

                Game1 xRef = Program.GetTheGame();
                Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                // 50000 is a starting value for the nearest-distance search; only targets within
                // fAggroDistance can replace it.
                float fMinDist = 50000;
                WorldActor xAggro = null;

                List<WorldActor> lxTars = xRef._Enemy_GetTargetList(this, true);

                foreach (WorldActor xTar in lxTars)
                {
                    float fDist = Vector2.Distance(xTar.xTransform.v2Pos, xOwner.xTransform.v2Pos);

                    if (fDist < fAggroDistance)
                    {
                        if (fDist < fMinDist)
                        {
                            xAggro = xTar;
                            fMinDist = fDist;
                        }
                    }
                }

                // A taunt source within fFurthestAllowedDistance replaces the nearest target.
                if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fFurthestAllowedDistance)
                {
                    xAggro = xTauntSource;
                }

                // With no target, the lock and the remaining circle time are cleared, so the next
                // lock rolls a fresh circle time.
                if (xAggro == null)
                {
                    xPlayerLockedOnto = null;
                    iWannaCircleBaby = 0;
                }

                // Passive ghosts wander in a random direction for 70 to 109 frames and toggle fade
                // on each decision. Any alpha other than exactly 0, including mid-fade, leads to a
                // fade-out.
                if (bPassive)
                {
                    iNextHardUpdate = 70 + rand.Next(40);
                    v2RandMoveDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);

                    byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);

                    xOwner.xRenderComponent.SwitchAnimation(byDir, Animation.CancelOptions.UseAnimationDefault);

                    if (fTheoreticalAlpha == 0f)
                    {
                        FadeIn();
                    }
                    else
                    {
                        FadeOut();
                    }
                }

                else if (xAggro != null)
                {
                    // A new lock picks a random circling direction and seeds the angle from the
                    // direction to the target.
                    if (xPlayerLockedOnto == null)
                    {
                        xPlayerLockedOnto = xAggro;

                        // A circling time of 60 to 289 frames is only rolled when the timer has
                        // run out. Otherwise the remaining time carries over.
                        if (iWannaCircleBaby <= 0)
                        {
                            iWannaCircleBaby = 60 + rand.Next(230); //Minimum 60 frames.
                        }

                        fRotDir = 1;
                        if (rand.Next(2) == 0)
                        {
                            fRotDir = -1;
                        }

                        Vector2 dirP = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                        dirP.Normalize();

                        fCurrentRotation = (float)Math.Atan2(dirP.X, -dirP.Y);
                    }

                    bool bExecutedAttack = false;
                    float fDist = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);

                    // An attack needs circling time used up, a distance from 20 to
                    // fFurthestAllowedDistance, and full invisibility. The lunge itself also needs
                    // the target within 8 units vertically, and then fades the ghost in.
                    if (iWannaCircleBaby <= 0 && fDist <= fFurthestAllowedDistance && fDist >= fMinAttackDistance && bIsInvisible)
                    {
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.xTransform.v2Pos.Y) < 8)
                        {
                            v2TargetAttacked = xPlayerLockedOnto;

                            if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X)
                            {
                                // Animation 5 lunges toward a target on the right and animation 7
                                // toward one on the left.
                                xOwner.xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
                                iLastOffensiveAction = iCounter;

                                FadeIn();
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
                                iLastOffensiveAction = iCounter;

                                FadeIn();
                            }

                            bExecutedAttack = true;
                        }
                        v2RandMoveDir = Vector2.Zero;
                        iNextHardUpdate = 0; //Keep coming back
                    }

                    // When no lunge starts, including when the vertical check failed above, the
                    // circling step runs and reschedules the next decision in 5 frames.
                    if (!bExecutedAttack)
                    {
                        // With 0.15 radians per decision every 5 frames, a full circle takes about
                        // 42 decisions, or roughly 210 frames.
                        fCurrentRotation += fRotDir * 0.15f;

                        iNextHardUpdate = 5;

                        Vector2 vPlayerPositionRelative = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                        vPlayerPositionRelative.Normalize();
                        byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(vPlayerPositionRelative);

                        xOwner.xRenderComponent.SwitchAnimation(byDir, Animation.CancelOptions.UseAnimationDefault);

                        float myX = (float)Math.Cos(fCurrentRotation);
                        float myY = (float)Math.Sin(fCurrentRotation);

                        // Example: angle 0 with radius 62 gives a point 62 units to the right of
                        // the target. The ghost faces the target but moves toward this point.
                        v2TargetPos = xPlayerLockedOnto.xTransform.v2Pos
                            + new Vector2(myX * fTargetDistance, myY * fTargetDistance);

                        v2RandMoveDir = v2TargetPos - xOwner.xTransform.v2Pos;
                        v2RandMoveDir.Normalize();
                    }
                }
                else if (!recBounds.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y))
                {
                    iNextHardUpdate = 70 + rand.Next(40);
                    v2RandMoveDir = new Vector2(recBounds.Center.X, recBounds.Center.Y) - xOwner.xTransform.v2Pos;
                    v2RandMoveDir.Normalize();

                    byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);

                    xOwner.xRenderComponent.SwitchAnimation(byDir, Animation.CancelOptions.UseAnimationDefault);
                }
                else if (rand.Next(20) == 1)
                {
                    iNextHardUpdate = 45;
                    v2RandMoveDir = new Vector2(-1 + (float)rand.NextDouble() * 2, -1 + (float)rand.NextDouble() * 2);
                    v2RandMoveDir.Normalize();

                    byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);

                    xOwner.xRenderComponent.SwitchAnimation(byDir, Animation.CancelOptions.UseAnimationDefault);
                }
                else if (rand.Next(10) != 1)
                {
                    iNextHardUpdate = 10;
                    v2RandMoveDir = Vector2.Zero;

                    // Re-plays the animation for the current facing now that movement has stopped.
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection, Animation.CancelOptions.UseAnimationDefault);
                }
            }
            #endregion

            // The server position mirrors the local position at the end of every completed update.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
        #endregion
    }
}
