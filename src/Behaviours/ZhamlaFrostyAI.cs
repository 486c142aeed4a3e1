/*
 * Runs one boss enemy as a frame-driven state machine. OnUpdate advances iCounter each frame and
 * branches on enCurrentAction. The server (any role other than Client) makes every random choice
 * and sends each decision through SendClientInstruction, and InstructionsFromServer replays it on
 * clients from the same start position. OnAnimationCallback, keyed on the event's first value,
 * spawns hitboxes and visuals at exact animation frames. A rage cycle builds up while the boss
 * idles or walks, then shortens most timings until iEnragedActions runs out. Kill sets bGonnaDie,
 * which stops all action logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Watchers;
using Bagmen;

namespace Behaviours
{
    /// <summary>
    /// Behaviour bound to one Enemy (xOwner). Besides its own fields, it advances the static
    /// ISpellInstance and DynamicEnvironment ID pools so that spells and floors get matching IDs on
    /// every machine.
    /// </summary>
    public class ZhamlaFrostyAI : EnemyBehaviour
    {
        /// <summary>
        /// Frame count inside the current action. OnUpdate increments it before branching, so a
        /// value reset to 0 on a transition reads 1 on the next tick. Negative values written when
        /// returning to Chillin add idle time: after a roll ends at -120, a Chillin timer of 40
        /// fires 160 frames later.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Set once by Kill. It makes further Kill calls return at once and makes OnUpdate stop
        /// after the rage-smoke section.
        /// </summary>
        private bool bGonnaDie;

        /// <summary>
        /// Values are explicit because SendAction writes the action as an int and
        /// OnAdvancedNetworkMessage casts it back, so both ends must agree on the numbering.
        /// </summary>
        public enum Action
        {
            Chillin = 0,
            Walkin = 1, 
            GoingForNormalAttack = 2,
            NormalAttack = 3,
            TakingDamage = 4,
            SpecialAttack = 5,
            MegaJump_Startup = 6,
            MegaJump_Crashdown = 7,
            SnowBallRoll_Startup = 8,
            SnowBallRoll_Going = 9,
            SnowBallRoll_End = 10,
            TargetJump_Prepare = 11,
            TargetJump_PreparePart2 = 12,
            TargetJump_InAir = 13,
            TargetJump_End = 14,
            BoarCharge_Prepare = 15,
            BoarCharge_PreparePart2 = 16,
            BoarCharge_GO = 17,
            BoarCharge_Crash = 18,
            BoarCharge_Recovery = 19,

            /// <summary>
            /// The boss is underground after a mega-jump slam. Its transform is parked far off the
            /// field until it re-emerges at v2JumpAttackSource.
            /// </summary>
            Hidden = 20,
            SnowballToss_FistSeed_Quick = 21,
            SnowballToss_BigOne = 22,

            /// <summary>
            /// Scripted wind-up into rage, timed by iCounter at frames 1, 56, 120 and 160.
            /// </summary>
            StartEnrage = 23,

            /// <summary>
            /// Set only by Kill. No OnUpdate branch handles it, so the boss just holds its death
            /// animation.
            /// </summary>
            Dying = 24,
           
        }

        int iCurrentSpeed;
        public Action enCurrentAction;

        /// <summary>
        /// Counts normal-attack rounds since the last mega jump or roll. From 4 upward, Chillin
        /// picks a big move with rising odds, then resets this to -1.
        /// </summary>
        int iSubState;
        /// <summary>
        /// Running count of swings. Its parity alternates between two swing animation sets.
        /// </summary>
        int iAttacks;
        /// <summary>
        /// Frames since the walk animation last changed. The walk only switches animation when this
        /// is at least 12. Entering GoingForNormalAttack sets it to 12 so the first facing change
        /// applies at once.
        /// </summary>
        int iTimeSinceAnimationSwitch;

        /// <summary>
        /// Next ID for a SlipperySurface. The server reserves a block of 100 from
        /// DynamicEnvironment.iIDPool and sends the start to clients, and SpawnIceFloor
        /// post-increments it, so each floor gets the same ID on both sides.
        /// </summary>
        ushort iFrozenFloorID;

        /// <summary>
        /// Enraged actions left, set to 5 when rage begins. Values 2 and 1 force specific special
        /// moves, and reaching 0 through EnragedActionDone ends the rage.
        /// </summary>
        int iEnragedActions;

        /// <summary>
        /// Before the first wall hit, roll speed decays from 16 and extra dust is left behind.
        /// After it, speed is a constant 6. Reset at the end of each roll.
        /// </summary>
        public bool bHasHitFirstWallInBounce { get; set; }
        
        /// <summary>
        /// Contact hitbox for the rolling boss. It is built once in OnCreation, registered when a
        /// roll starts, and unregistered when the roll stops on a wall or in Kill.
        /// </summary>
        AttackPhase xSnowBallBounceAP;

        /// <summary>
        /// Start and end points that TargetJump_InAir interpolates between each frame.
        /// </summary>
        Vector2 v2JumpAttackSource;
        Vector2 v2JumpAttackTarget;

        /// <summary>
        /// Air time of a target jump in frames. It is overwritten before every jump: 35 normally,
        /// 18 enraged, 40 after emerging, or the value the server sends.
        /// </summary>
        int iJumpAttackTime = 30;

        /// <summary>
        /// Tag that changes action details. "introJump" mutes the slam sound, "IntroRoll" ramps
        /// roll speed, and "Wait" is cleared once iCounter is non-negative. ChangeAction empties
        /// it.
        /// </summary>
        public string sSubAction = "";

        Vector2 v2PlayerPosAtStartTrack;

        /// <summary>
        /// True while enraged. It halves the Chillin timer and shortens waits, prep times and
        /// recoveries. Clients only set it when REALLYEnrage arrives.
        /// </summary>
        bool bEnraged;
        /// <summary>
        /// Drives the pink and purple smoke in OnUpdate. It is turned on by animation callback 11,
        /// which is separate from bEnraged, so the smoke can start before the server confirms rage.
        /// </summary>
        bool bEnragedEffects;
        /// <summary>
        /// Server-side frames spent in Chillin or GoingForNormalAttack while not enraged. At 400 it
        /// starts the rage. It is cleared when the rage actually begins.
        /// </summary>
        int iRageTimer;

        /// <summary>
        /// Set when a swing starts and cleared by animation callback 0 on impact. A combo follow-up
        /// waits for it to be false, so swings cannot overlap.
        /// </summary>
        bool bAttackInProgress;

        /// <summary>
        /// Loop cues are kept so they can be stopped at the end of a charge, roll or rage, or in
        /// Kill.
        /// </summary>
        SoundSystem.CueWrapper cueChargeStartup;
        SoundSystem.CueWrapper cueRollLoop;

        SoundSystem.CueWrapper cueRageLoop;

        /// <summary>
        /// Server-only charge hitbox, alive from charge frame 3 until the charge times out or
        /// BounceBack clears it. OnAttackHit tests it for null to decide whether a perfect guard
        /// can bounce the boss.
        /// </summary>
        AttackPhase xChargeAP;

        /// <summary>
        /// Battle bagman fetched in OnCreation. Its iSummonFiestaState lengthens the Chillin timer
        /// by 10 frames per step and stops the rage timer from 4 upward.
        /// </summary>
        EndGame_ZhamlaBattle xZhamBag;
        /// <summary>
        /// Glow created by animation callback 11 and destroyed in EndEnrage.
        /// </summary>
        ArbitraryGlowWatcher xGlowWatcher;

        /// <summary>
        /// Marker drawn where the boss will burst out of the ground. bDestroyAtEnd is false, so it
        /// stays until emergence or Kill destroys it.
        /// </summary>
        SortedAnimated xDigAppearEffect;

        /// <summary>
        /// Follow-up swings left in the current combo. It is set to 2 when an enraged attack starts
        /// and sent to clients with the NormalAttack instruction.
        /// </summary>
        int iComboAttacks;

        /// <summary>
        /// Snow-toss setup. The seeded Random and the reserved ID range are sent to clients, so
        /// callback 1 lays out the same seeds everywhere without sending them again.
        /// </summary>
        Vector2 v2SnowTossTarget;
        System.Random randSnowToss;
        ushort iSnowTossIDStart;
        int iSnowTossAmount;

        /// <summary>
        /// Set by SetupIntroRoll. When that roll stops on a wall, the boss goes into a mega jump
        /// instead of SnowBallRoll_End, and Hidden waits 440 frames instead of 135.
        /// </summary>
        public bool bGoIntoSuperSlamAfterThisRoll;

        /// <summary>
        /// Direction for the roll, the charge and the intro jump drift. It is mirrored on roll
        /// bounces and reversed by BounceBack.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Animation speed for the charge wind-up. It is reset to 1 for each charge.
        /// BoarCharge_Prepare sets it once to 104 / iPrepare, which is integer division, and
        /// callback 8 raises it by 1.25 steps.
        /// </summary>
        float fChargeAnimationSpeedMultiplier = 1f;

        /// <summary>
        /// Only stores the owner. Textures, hitboxes and the bagman are set up later, in
        /// OnCreation.
        /// </summary>
        public ZhamlaFrostyAI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            // In RogueLike mode the aggro range starts at 1000 instead of waiting for
            // MakeAgressive or a hit.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000; //aggro at all times during the minigame
            }
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        /// <summary>
        /// Only non-client roles run Kill here. They then send Kill so that each client runs the
        /// same teardown through InstructionsFromServer.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2KnockDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fSpeed = xKillingAP.xStats.fDamageModifier;
                if (fSpeed > 1.5f) fSpeed = 1.5f;
                v2KnockDir *= fSpeed;

                Kill();

                SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.Kill);
            } 
        }

        /// <summary>
        /// Fetches the battle bagman and builds the shadow and the roll hitbox. Neither is active
        /// yet: the shadow starts invisible and the hitbox is registered only when a roll starts.
        /// </summary>
        public override void OnCreation()
        {
            xZhamBag = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaBattle>();

            // The shadow follows the owner's transform. Jumps and rolls change its alpha and scale
            // to suggest height.
            rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Jump/Shadow"), xOwner.xTransform);
            Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);

            // Alpha 0 and scale 0.1 keep the shadow hidden until a jump or the liftoff callback
            // raises it.
            rcShadow.fAlpha = 0f;
            rcShadow.fScale = 0.1f;

            // Hits players and neutrals only. The 40 by 11 box sits 8 units below the owner's
            // origin.
            this.xSnowBallBounceAP = new SoG.AttackPhase(this.xOwner);
            this.xSnowBallBounceAP.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
            this.xSnowBallBounceAP.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);

            Vector2 v2BoxColliderOffset = new Vector2(0, 8);
            BoxCollider xBox = new BoxCollider(40, 11, 0, v2BoxColliderOffset, xOwner.xTransform, 10000, xOwner);

            this.xSnowBallBounceAP.lxCurrentColliders.Add(xBox);
            xBox.xAttackPhase = xSnowBallBounceAP;
            xBox.bIsLarge = false;
            xBox.bIsFlying = false;
            xBox.ibitLayers = 1;

            // Stats copy the owner's base attack and non-damaging flag once, at creation, so later
            // changes to either are not picked up.
            this.xSnowBallBounceAP.xStats.iBreakingPower = 9;
            this.xSnowBallBounceAP.xStats.fKnockBack = 35f;
            this.xSnowBallBounceAP.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
            this.xSnowBallBounceAP.xStats.enAttackElement = AttackStats.Element.Neutral;
            this.xSnowBallBounceAP.xStats.enAttackType = AttackStats.Type.Physical;
            this.xSnowBallBounceAP.xStats.bKnockbackShieldRedistribution = false;
            xSnowBallBounceAP.xStats.bNonDamaging = xOwner.bNonDamaging;
        }

        /// <summary>
        /// Made public because it is created here but also read by animation callbacks and jump
        /// states.
        /// </summary>
        public StaticRenderComponent rcShadow;

        /// <summary>
        /// Tears down every loose effect, cue and hitbox, then switches to the death animation.
        /// Removing the owner is left to animation callback 4.
        /// </summary>
        public void Kill()
        {
            // A second call returns at once, because the teardown and the network sync changes
            // must happen only once.
            if (bGonnaDie)
                return;
            
            // Stops the emergence marker from lingering if the boss dies while hidden.
            if (xDigAppearEffect != null)
            {
                xDigAppearEffect.bToBeDestroyed = true;
            }

            if (xSnowBallBounceAP != null)
                xSnowBallBounceAP.UnregisterCurrent();

            if (cueRollLoop != null)
            {
                cueRollLoop.Stop();
                cueRollLoop = null;
            }

            if (cueRageLoop != null)
            {
                cueRageLoop.Stop();
                cueRageLoop = null;
            }

            if (rcShadow != null)
                rcShadow.fAlpha = 0f;

            // Direction 3 picks one death animation and every other direction picks the other.
            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 3 ? 23 : 21));
            // Combat colliders off so the body takes and deals no more hits. Movement made ghost
            // so the body no longer pushes or blocks anything.
            xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();
            // Animation and position sync stop so each machine plays out the death locally.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
            enCurrentAction = Action.Dying;
            // Clearing the rage flags stops the smoke and rage logic in OnUpdate, since that part
            // runs before the bGonnaDie return.
            bEnraged = false;
            bEnragedEffects = false;
        }

        /// <summary>
        /// Used by the message path. It clears sSubAction, which the caller then overwrites with
        /// the received string.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        
        /// <summary>
        /// Sends only when this machine is the Server role. The layout is byte 1, int action,
        /// string sub-action, bool reset, matching the iData == 1 branch of
        /// OnAdvancedNetworkMessage.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SoG.OutMessage xMessage = CreateMessage(false);
                xMessage.Write((byte)(1));
                xMessage.Write((int)enCurrentAction);
                xMessage.Write(sSubAction);
                xMessage.Write(bResetCounter);
                this.SendMessage(xMessage);
            }
        }

        /// <summary>
        /// Spawns iAmount drifting snow flecks around v2Origin. Each lands within a band
        /// iHalfOffsetX wide on each side, plus up to 10 in a random direction. It then flies
        /// outward from the origin at 1 to 2.5 per frame.
        /// </summary>
        private void CreateSnowParticles(Vector2 v2Origin, int iAmount, int iHalfOffsetX = 22)
        {
            for (int i = 0; i < iAmount; i++)
            {
                SortedAnimated.SortedAnimatedEffects effect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_SnowParticle_Big;
                // Next(2) returns 0 or 1, so each fleck is either the Mid or the Fade variant.
                switch (CAS.RandomInVisual.Next(2))
                {
                    case 0:
                        effect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_SnowParticle_Mid;
                        break;
                    case 1:
                        effect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_SnowParticle_Fade;
                        break;
                    default:
                        effect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_SnowParticle_Big;
                        break;
                }

                Vector2 v2Offset = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                // With the default iHalfOffsetX of 22, Next(44) gives 0 to 43, so the horizontal
                // jitter runs from -22 to 21.
                Vector2 v2End = v2Origin + new Vector2(0, 0) + v2Offset * 10 + new Vector2(-iHalfOffsetX + CAS.RandomInVisual.Next(iHalfOffsetX * 2), 0);
                // Velocity points from the origin to the spawn point, so flecks spread outward.
                v2Offset = Utility.Normalize(v2End - v2Origin);
                // The same random fraction sets lifetime and animation pace: per = 0.5 gives 35 +
                // 12 = 47 frames and a time warp of 1.0.
                float per = (float)CAS.RandomInVisual.NextDouble();
                var xSnowParticleGround = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2End, effect, v2Offset * (1f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 1.5f), 35 + (int)(25f * per), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered)) as SortedAnimated;
                // Height is relative to the boss plus 5, so flecks draw over it.
                xSnowParticleGround.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xSnowParticleGround.xRenderComponent.fVirtualHeight += 5f; //higher than the boss!
                ((xSnowParticleGround.xRenderComponent) as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + per * 0.6f;
            }
        }

        /// <summary>
        /// Shows an impact effect on each unshielded hit, attached to the victim's transform so it
        /// follows them. A perfect guard against a live charge hitbox forces a stunned bounce.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Skipped on a shielded hit or when effects are switched off.
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }

            // xChargeAP is non-null only while a charge is in progress, so a perfect guard against
            // any other attack does nothing here.
            if (xBaseStats.PerfectGuardDeflectionActive)
            {
                if (xChargeAP != null)
                    BounceBack(true);
            }
        }

        /// <summary>
        /// Runs the base hit handling first, then makes sure a struck boss notices players from at
        /// least 500 away. A larger range such as 1000 is kept.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            fAggroDistance = Math.Max(fAggroDistance, 500);
        }

        /// <summary>
        /// Bounces the roll off walls and bounces the charge off EntityShell objects. Collisions in
        /// any other action are ignored.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            if (enCurrentAction == Action.SnowBallRoll_Going)
            {
                // Emptying the hit list on each collision lets the roll hitbox strike the same
                // player again after every bounce.
                if (xSnowBallBounceAP != null)
                {
                    xSnowBallBounceAP.lxHitEntities.Clear();
                }
                // Sums the per-axis gaps between the move direction and the wall normal. Moving
                // (0.82, 0.57) into normal (-1, 0) gives 1.82 + 0.57 = 2.39 and bounces. Normal
                // (1, 0) gives 0.18 + 0.57 = 0.75 and is ignored, since the boss is already moving
                // away.
                if (MathHelper.Distance(v2RandMoveDir.X, xCollisionData.v2CollisionNormal.X) + MathHelper.Distance(v2RandMoveDir.Y, xCollisionData.v2CollisionNormal.Y) >= 2)
                {
                    bHasHitFirstWallInBounce = true;
                    // fReflect = 2·fHit − fOriginal mirrors the reversed move angle about the
                    // normal's angle. For example, fHit 0 and fOriginal 0.6 give -0.6.
                    float fOriginal = Utility.Vector2ToRadiansReverse(-v2RandMoveDir);
                    float fHit = Utility.Vector2ToRadiansReverse(xCollisionData.v2CollisionNormal);
                    float fRemaining = fOriginal - fHit;

                    float fReflect = fHit - fRemaining;
                    v2RandMoveDir = Utility.RadiansToVector2(fReflect);

                    CAS.Camera.SetShake(25);

                    // After 300 frames of rolling, a wall whose normal's Y is within 0.2 of 1 ends
                    // the roll. Earlier hits, or hits on other walls, just bounce with a sound.
                    const int iTimeBeforeWeSpeedUp = 300;
                    if (iCounter > iTimeBeforeWeSpeedUp && MathHelper.Distance(xCollisionData.v2CollisionNormal.Y, 1) < 0.2f)
                    {
                        Program.game.xSoundSystem.PlayCue("EvilEye_DashHitWallLAST", xOwner.xTransform.v2Pos);
                        CAS.Camera.SetShake(35);
                        xSnowBallBounceAP.UnregisterCurrent();

                        // The intro roll drops its guard and chains into the intro mega jump.
                        // v2RandMoveDir is set after GoIntoMegaJump because that call zeroes it,
                        // and MegaJump_Startup drifts by it each frame.
                        if (bGoIntoSuperSlamAfterThisRoll)
                        {
                            xOwner.xBaseStats.bUltimateGuard = false;
                            GoIntoMegaJump(true);
                            v2RandMoveDir = new Vector2(0, 1);
                        }
                        else
                            enCurrentAction = Action.SnowBallRoll_End;

                        // enCurrentAction is assigned directly here, so sSubAction survives until
                        // SnowBallRoll_End or MegaJump_Crashdown clears it.
                        if (cueRollLoop != null)
                        {
                            cueRollLoop.Stop();
                            cueRollLoop = null;
                        }

                        iCounter = 0;
                    }
                    else
                    {
                        //bounce effects
                        Program.game.xSoundSystem.PlayCue("EvilEye_DashHitWall", xOwner.xTransform.v2Pos);
                    }
                }
            }
            else if (enCurrentAction == Action.BoarCharge_GO)
            {
                // The charge only reacts to EntityShell collisions. Contact with other entities,
                // or a null one, does not stop it.
                IEntity xCollideWithEntity = xCollisionData.xOtherEntity;
                if (xCollideWithEntity != null)
                {
                    // Compares the reversed charge direction with the collision normal. The boss
                    // bounces only when it hits the object roughly head-on.
                    if (xCollideWithEntity.enEntityType == IEntity.EntityType.EntityShell)
                    {
                        float fOriginalAngle = Utility.Vector2ToRadians(v2RandMoveDir);
                        float fHitAngle = Utility.Vector2ToRadians(Vector2.Normalize(xCollideWithEntity.xTransform.v2Pos - xOwner.xTransform.v2Pos));

                        var fA = Utility.Vector2ToRadians(-v2RandMoveDir);
                        var fB = Utility.Vector2ToRadians(xCollisionData.v2CollisionNormal);

                        //bring them in line with each other so if two items exist across the numberline but are close, they're compared that way
                        if (Microsoft.Xna.Framework.MathHelper.Distance(fA, fB) > MathHelper.Pi)
                        {
                            // Unwraps across 0 and 2π so close angles compare as close. fA 0.1 and
                            // fB 6.2 differ by more than π, so fA becomes 6.383 and the gap is
                            // 0.183.
                            if (fB < fA)
                                fB += MathHelper.TwoPi;
                            else
                                fA += MathHelper.TwoPi;
                        }

                        // 2π/5 is about 1.257 rad, or 72°. In the example above, 0.183 is inside
                        // that cone and bounces.
                        if (MathHelper.Distance(fA, fB) < MathHelper.TwoPi / 5f)
                        {
                            BounceBack(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverses the charge into a crash. BoarCharge_Crash then slides the boss back along the
        /// new direction between frames 8 and 28. The stunned variant also zeroes the owner's
        /// defence multiplier.
        /// </summary>
        public void BounceBack(bool bWithStun = false)
        {
            // Returns unless charging. This stops a second bounce once the boss is already
            // crashing.
            if (enCurrentAction != Action.BoarCharge_GO)
                return;

            // Reversing here makes the crash slide move away from whatever was hit.
            v2RandMoveDir = new Vector2(-v2RandMoveDir.X, -v2RandMoveDir.Y);
            CreateSnowParticles(xOwner.xTransform.v2Pos, 14);
            // Both branches snap clients to the server's position through the instruction, then
            // run the same crash locally.
            if (!bWithStun)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 41 : 43), Animation.CancelOptions.IgnoreIfPlaying);
                enCurrentAction = Action.BoarCharge_Crash;
                iCounter = 0;

                SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.ChargeCrash, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 41 : 43), Animation.CancelOptions.IgnoreIfPlaying);
                enCurrentAction = Action.BoarCharge_Crash;
                iCounter = 0;

                SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.ChargeDrasticCrash, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);

                // Stun variant only: defence multiplier 0.
                xOwner.xBaseStats.fBaseDEFMultiplier = 0f;
            }
            Program.GetTheGame().xCamera.SetShake(35);

            // Clearing the hitbox removes the charge's damage and also makes OnAttackHit ignore
            // further perfect guards.
            if (xChargeAP != null)
                xChargeAP.UnregisterCurrent();

            xChargeAP = null;
        }

        /// <summary>
        /// Older message path. The first byte picks the payload, 0 for a lock-on target and 1 for
        /// an action change written by SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            byte iData = msg.ReadByte();

            // A null actor read back means no target, so the boss drops to idle and restarts its
            // counter.
            if (iData == 0) 
            {
                this.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

                if (this.xPlayerLockedOnto == null)
                {
                    this.ChangeAction(Action.Chillin);
                    this.iCounter = 0;
                }
            }
            else if (iData == 1) //other major action
            {
                // Fields are read in SendAction's write order: action, then sub-action, then the
                // reset flag. ChangeAction blanks sSubAction before the read replaces it.
                Action enAction = (Action)msg.ReadInt32();
                ChangeAction(enAction);
                sSubAction = msg.ReadString();

                if (msg.ReadBoolean())
                    this.iCounter = 0;
            }
        }

        /// <summary>
        /// Client half of the state machine. Each instruction mirrors one server transition,
        /// usually snapping to the server's start position and then simulating locally from there.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Only the walk toward a normal attack uses server position sync, because only the
            // server moves the boss then. Every other instruction runs its own local movement, so
            // sync is switched off.
            if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.GoForNormalAttack)
            {
                xOwner.bSyncNetworkPosition = true;
            }
            else
            {
                xOwner.bSyncNetworkPosition = false;
            }

            if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.Kill)
            {
                Kill();
            }
            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.FrozenFloorID)
            {
                // Floor ID block the server reserved for the intro roll's later slam. It keeps
                // client SlipperySurface IDs aligned.
                iFrozenFloorID = (ushort)afParams[0];
            }

            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.ChargeCrash)
            {
                // Snaps to the server's crash position before reversing, so the slide-back starts
                // from the same point on both sides.
                this.xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                BounceBack();
            }
            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.ChargeDrasticCrash)
            {
                this.xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                BounceBack(true);
            }

            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.StandardAtt_GO)
            {
                // Moves a lagging client's counter forward to at least 100 plus half its delay in
                // frames. With a delay of 10 frames, the counter becomes at least 105.
                if (iCounter < 100 + CAS.ClientDelayInFrames / 2)
                {
                    iCounter = 100 + CAS.ClientDelayInFrames / 2;
                }
            }
            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.ChangeTarget)
            {
                // The parameter is the server's player number. If it does not resolve, the client
                // falls back to its main character.
                PlayerView xTarget = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);

                //Human player target check
                if (xTarget == null)
                {
                    xTarget = Program.game.xGameSessionData.xMainCharacter;
                }

                xPlayerLockedOnto = xTarget.xEntity;
            }
            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.GoForNormalAttack)
            {
                // Mirrors the server's Chillin transition, including the 12 that allows an
                // immediate animation switch.
                enCurrentAction = Action.GoingForNormalAttack;
                iCounter = 0;
                iTimeSinceAnimationSwitch = 12;
            }
            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.PrepareMegaJump)
            {
                // Parameters are floor ID, then X and Y, in the order GoIntoMegaJump sends them.
                this.xOwner.xTransform.SetBoth(new Vector2(afParams[1], afParams[2]));
                this.iFrozenFloorID = (ushort)afParams[0];

                GoIntoMegaJump();

                // Up to 8 extra catch-up updates in OnClientUpdate make up for the frames lost in
                // transit.
                iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);

            }

            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.GoInRolling)
            {
                // Parameters are the direction, X and Y, in the order GoIntoRolling sends them.
                // GoIntoRolling then replaces the animation set here.
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[0]);
                this.xOwner.xTransform.SetBoth(new Vector2(afParams[1], afParams[2]));


                GoIntoRolling();

                iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
            }

            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.NormalAttack)
            {
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[0]);
                this.xOwner.xTransform.SetBoth(new Vector2(afParams[1], afParams[2]));
                // Combo count comes from the server, so the client plays the same number of
                // follow-up swings.
                this.iComboAttacks = (int)afParams[3];
                this.enCurrentAction = Action.NormalAttack;
                this.iCounter = 0;

                iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
            }


            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.SpawnIceSeeds)
            {
                // Layout: [0] first spell ID, [1] count, then one triple of X, Y and delay per
                // seed from index 2.
                int iCount = (int)afParams[1];
                ushort iStartSpellsID = (ushort)afParams[0];
                List<KeyValuePair<Vector2, int>> dv2Vectors_iDelay = new List<KeyValuePair<Vector2, int>>();

                int iIndex;

                for (int i = 0; i < iCount; i++)
                {
                    // Seed i reads from index 3i + 2, so seed 1 uses entries 5, 6 and 7.
                    iIndex = (i * 3) + 2;

                    Vector2 v2Spell = new Vector2(afParams[iIndex], afParams[iIndex + 1]);
                    int iDelay = (int)afParams[iIndex + 2];

                    dv2Vectors_iDelay.Add(new KeyValuePair<Vector2, int>(v2Spell, iDelay));
                }

                // bSend takes its default of true here, which also makes SpawnHandSeed shorten
                // each delay by up to 10 frames on a client.
                SpawnMultipleHandSeeds(iStartSpellsID, dv2Vectors_iDelay);
            }
            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.IntroToBossFight)
            {
                // Stores the server's ID start, amount, seed and target. GoSnowThrow skips its own
                // setup on clients, so these values reach callback 1 unchanged.
                iSnowTossIDStart = (ushort)afParams[0];
                iSnowTossAmount = (int)afParams[1];
                // Same seed as the server, so the directions and delays drawn in callback 1 match.
                randSnowToss = new Random((int)afParams[2]);

                v2SnowTossTarget = new Vector2(afParams[3], afParams[4]);

                GoSnowThrow();
            }
            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.JumpToTarget_Go_Makeup)
            {
                // Client version of the Hidden emergence. It uses the v2JumpAttackSource computed
                // locally in Hidden, and the target and air time from the server.
                if (xDigAppearEffect != null)
                {
                    xDigAppearEffect.bToBeDestroyed = true;
                }
                
                Animation xAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/Assist/Impact"), new Vector2(66, 82), 4, 11, 113, 107, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);
                SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2JumpAttackSource, xAnim));
                xEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                xEffect.bDestroyAtEnd = false;
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xEffect.xRenderComponent, 40, 100, xEffect));

                bGoIntoSuperSlamAfterThisRoll = false;

                // Parameters: target X, target Y, air time.
                v2JumpAttackTarget = new Vector2(afParams[0], afParams[1]); 
                // Only the sign of the X gap matters, and it picks the airborne animation.
                Vector2 v2Dir = new Vector2((v2JumpAttackTarget.X > v2JumpAttackSource.X) ? 1 : -1, 0);

                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

                // Teleports from the parked off-field spot to the emergence point.
                xOwner.xTransform.SetBoth(v2JumpAttackSource);

                xOwner.xRenderComponent.SwitchAnimation((ushort)(v2Dir.X > 0 ? 70 : 71));
                rcShadow.fAlpha = 1f;

                // Spell spawning stays on non-client roles, and those send the seeds through
                // SpawnMultipleHandSeeds.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    int iAmount = 4;
                    SpawnMultipleHandSeeds(ISpellInstance.iIDPool, iAmount, xPlayerLockedOnto.xTransform.v2Pos, 25, 50, 70, CAS.RandomInLogic);
                    ISpellInstance.iIDPool += (ushort)iAmount;
                }

                CAS.Camera.SetShake(30);
        
                iJumpAttackTime = (int)afParams[2];
                enCurrentAction = Action.TargetJump_InAir;
                iCounter = 0;

                rcShadow.fAlpha = 1f;
            }
            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.JumpToTarget_Prepare)
            {
                // Parameters: target X and Y, air time, start direction. The source is this
                // client's current position.
                this.v2JumpAttackTarget = new Vector2(afParams[0], afParams[1]);
                this.v2JumpAttackSource = xOwner.xTransform.v2Pos;
                this.iJumpAttackTime = (int)afParams[2];
                int iStartDir = (int)afParams[3];

                // Movement colliders go ghost for the jump. Landing in TargetJump_InAir restores
                // them.
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

                if (!Utility.IsWithinRange(xOwner.byAnimationDirection, 72, 73))
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 65 : 66));
                else
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 90 : 91));
                // 1.25 speeds up the take-off animation to match the server.
                xOwner.xRenderComponent.fAnimationTimeWarp = 1.25f;
                enCurrentAction = Action.TargetJump_PreparePart2;
                iCounter = 0;

                iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
            }

            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.ChargeToTarget_Prepare)
            {
                // Parameters: [0] direction, 1 choosing the first of the two wind-up animations,
                // then X and Y.
                this.enCurrentAction = Action.BoarCharge_Prepare;
                this.iCounter = 0;
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(afParams[0] == 1 ? 32 : 33));
                // Resetting to 1 lets BoarCharge_Prepare recompute the speed from iPrepare on this
                // client.
                this.fChargeAnimationSpeedMultiplier = 1f;
                this.xOwner.xTransform.SetBoth(new Vector2(afParams[1], afParams[2]));
            }

            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.SpecialAttack_GO)
            {
                // Mirrors the server's target-jump choice, including the ghost image and the
                // iEnragedActions decrement, so the client's rage count stays in step.
                this.enCurrentAction = Action.TargetJump_Prepare;
                this.iCounter = 0;
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(
                            xOwner.xTransform.v2Pos,
                            xOwner.xRenderComponent,
                            Color.White,
                            0.03f,
                            0.7f,
                            0f)).xRenderComponent.fVirtualHeight = 2;
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(afParams[0] == 1 ? 67 : 68));
                // This decrement also runs when not enraged. It only matters once rage sets the
                // count again.
                iEnragedActions--;
                this.xOwner.xTransform.SetBoth(new Vector2(afParams[1], afParams[2]));
            }

            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.ChargeStart_GO_HUURRR)
            {
                // The server sends the direction it locked at the end of the wind-up, so client
                // and server charge the same way.
                this.v2RandMoveDir = new Vector2(afParams[0], afParams[1]);

                // Ten heart particles strung along the charge direction at speeds 0 to 9.
                for (int i = 0; i < 10; i++)
                {
                    var xEff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -25), SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2RandMoveDir * i, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                    xEff.xRenderComponent.fScale = 0.4f;
                }

                this.enCurrentAction = Action.BoarCharge_PreparePart2;
                this.iCounter = 0;

                Program.game.xSoundSystem.PlayCue("DalbedexPlotting", xOwner.xTransform.v2Pos);

                iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
            }

            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.StartRageMakeup)
            {
                this.enCurrentAction = Action.StartEnrage;
                this.iCounter = 0;
            }
            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.EndRage)
            {
                // EndEnrage also sends EndRage from here.
                this.EndEnrage();
            }
            else if (byInstructionID == (byte)ZhamlaActionHandler.InstructToClient.REALLYEnrage)
            {
                // Rage confirmed by the server. The client now applies the shortened timings.
                this.bEnraged = true;
            }
        }

        /// <summary>
        /// Frame-timed events from the boss's animations. The first alterable value picks the event
        /// and some events read a second value.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Event 0: impact of a normal swing.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // Cleared on every role, so a client's combo loop can also start its next swing.
                this.bAttackInProgress = false;
                // Only non-client roles create the damaging area.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                   // The hit is placed 29 units ahead in the facing direction and 5 units up.
                   Vector2 v2Offset = Utility.AnimationDirectionToVector2(this.xOwner.byAnimationDirection);

                    // Radius 29 with a 1 by 0.8 warp, on the owner's current collider layers.
                    _EnemySpells_ArbitraryCircularExplosion xSpell = ((SoG._EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpellBlank_Make_Circular_AoE, this.xOwner, this.xOwner.xTransform.v2Pos + (v2Offset * 29) + new Vector2(0,-5), false));
                    ((xSpell.xAttackPhasePlayer.lxCurrentColliders[0] as SoG.SphereCollider)).fRadius = 29;
                    ((xSpell.xAttackPhasePlayer.lxCurrentColliders[0] as SoG.SphereCollider)).SetWarp(new Vector2(1, 0.8f));

                    xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    xSpell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                    // Damage uses the current iATK, not iBaseATK.
                    xSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    // Shields are hit 2.5 times as hard and knockback is never redistributed, so
                    // the swing pushes guarding players.
                    xSpell.xAttackPhasePlayer.xStats.fStrengthVersusShields = 2.5f;
                    xSpell.xAttackPhasePlayer.xStats.fKnockBack = 36;
                    xSpell.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 12;
                    xSpell.xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;

                    // Attack and knockback both point along the facing direction, whatever the
                    // geometry of the hit.
                    xSpell.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Offset;
                    xSpell.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2Offset;

                    CreateSnowParticles(xSpell.xTransform.v2Pos, 12);
                    // 3-frame delay before the area becomes active.
                    xSpell.iDelay = 3;

                    //a little trick for the snow mix up
                    if (iComboAttacks > 0)
                    {
                        // While combo swings remain, each hit leaves player invincibility
                        // untriggered, deals 0.7 times damage and gets 0.35 times knockback (36 ×
                        // 0.35 = 12.6), so the rest of the combo can still land.
                        xSpell.xAttackPhasePlayer.xStats.bDontTriggerPlayerInvincibility = true;
                        xSpell.xAttackPhasePlayer.xStats.fDamageModifier = 0.7f;
                        xSpell.xAttackPhasePlayer.xStats.fKnockBack *= 0.35f;
                    }
                }

                // Six fixed impact spots around the boss, all shown on every role.
                List<Vector2> v2Offsets = new List<Vector2>();
                v2Offsets.Add(new Vector2(15,22));
                v2Offsets.Add(new Vector2(38,18));
                v2Offsets.Add(new Vector2(61,7));
                v2Offsets.Add(new Vector2(54,-8));
                v2Offsets.Add(new Vector2(41,-15));
                v2Offsets.Add(new Vector2(21,-20));

                // Direction 3 mirrors the offsets across the boss's X.
                if (xOwner.byAnimationDirection == 3)
                {
                    for (int i = 0; i < v2Offsets.Count; i++)
                    {
                        float fx = v2Offsets[i].X;
                        v2Offsets[i] = new Vector2(v2Offsets[i].X * -1, v2Offsets[i].Y);
                    }
                }

                foreach (Vector2 v2Offset in v2Offsets)
                {
                    Animation xAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Attack/Impact"), new Vector2(22, 52), 4, 4, 45, 53, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos + v2Offset, xAnim));
                    xEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Event 1: release of the snow toss. bSend is false because clients already hold
                // the seed and replay this call themselves. The seeded Random must be drawn in the
                // same order on every machine.
                SpawnMultipleHandSeeds(iSnowTossIDStart, iSnowTossAmount, v2SnowTossTarget, 20, 50, 62, randSnowToss, false);

                IEffect xEffect;
                // Direction 1 uses the unflipped effect and snow to the +X side; otherwise both
                // are mirrored.
                if (xOwner.byAnimationDirection == 1)
                {
                    Animation xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/ThrowSnow/Effect"), new Vector2(-20, 63), 4, 10, 68, 81, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    xEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnim, new Vector2(0, 0), 100, 0, new Vector2(1, 1), RenderMaster.SubRenderLayer.Sorted));
                    CreateSnowParticles(xOwner.xTransform.v2Pos + new Vector2(20, 10), 12);
                }
                else
                {
                    Animation xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/ThrowSnow/Effect"), new Vector2(88, 63), 4, 10, 68, 81, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    xAnim.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                    xEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnim, new Vector2(0, 0), 100, 0, new Vector2(1, 1), RenderMaster.SubRenderLayer.Sorted));
                    CreateSnowParticles(xOwner.xTransform.v2Pos + new Vector2(-20, 10), 12);
                }
                // Fixed height 4 rather than a height relative to the boss.
                xEffect.xRenderComponent.fVirtualHeight = 4;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // Event 3: breath puff at (10, -25), with X mirrored for direction 3.
                Vector2 v2Offset = new Vector2(10, -25);
                if (this.xOwner.byAnimationDirection == 3)
                    v2Offset.X *= -1;

                Animation xInhale = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/Idle/Breath"), new Vector2(3, 6), 4, 9, 14, 12, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);
                SortedAnimated xInhaleEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xInhale));
                xInhaleEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                xInhaleEffect.xRenderComponent.v2OffsetRenderPos = v2Offset;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                Animation xAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/Death/Explode"), new Vector2(36, 36), 4, 10, 73, 73, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);
                SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnim));
                xEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 4;
                xEffect.xRenderComponent.v2OffsetRenderPos.Y -= 20;

                // Event 4: burst effect, then the owner entity is flagged for destruction on every
                // role.
                this.xOwner.bToBeDestroyed = true;
                // Only non-client roles end the summon stage and change the season around the
                // boss's last position.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    var x = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaBattle>();
                    if (x != null)
                        x.ExitSummonStage();

                    var y = Program.game._EntityMaster_GetBagmanOfType<SeasonChangeBagman>();
                    y.ChangeSeason(RenderMaster.PlayfieldRenderPass.Standard, xOwner.xTransform.v2Pos + new Vector2(0, -20));
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                // Event 5: liftoff. The airborne animation depends on which action is running, and
                // the shadow rises to 0.7.
                if (this.enCurrentAction == Action.TargetJump_Prepare || this.enCurrentAction == Action.TargetJump_PreparePart2 ||
                    this.enCurrentAction == Action.TargetJump_InAir)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 70 : 71));
                }
                else if (this.enCurrentAction == Action.MegaJump_Startup)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 61 : 62));
                }
                else if (this.enCurrentAction == Action.SnowBallRoll_Startup)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 76 : 77));
                }

                rcShadow.fAlpha = 0.7f;
                rcShadow.fScale = 0.7f;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 6)
            {
                rcShadow.fAlpha = 0.7f;
                // Event 6: the animation sets the shadow scale through its second value.
                rcShadow.fScale = xIns.xEvent.afAlterableValues[1];
            }

            else if (xIns.xEvent.afAlterableValues[0] == 7)
            {
                // Event 7: three lightning strips at fixed world positions, not relative to the
                // boss.
                CAS.Camera.SetShake(34);
                string sPath = "Sprites/NPC/Main/Rival/";

                for (int i = 0; i < 3; i++)
                {
                    Animation xAnim2 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(sPath + "Flavor/FinalScene/Ultimate Skill/Lightning"), new Vector2(0, 0), 1, 15, 223, 98, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    // Strips sit 223 units apart, which is their frame width, at X = -40, 183 and
                    // 406, all at Y 165.
                    Vector2 v2Offset = new Vector2(223 * i - 40, 165);

                    Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Offset, xAnim2, new Vector2(0, 0), 100, 0, Vector2.One, RenderMaster.SubRenderLayer.AboveSorted));
                }

            }

            else if (xIns.xEvent.afAlterableValues[0] == 8)
            {
                // Event 8: each loop of the charge wind-up speeds up by 1.25 while below 1.6. From
                // 1 that gives 1.25, 1.5625 and then 1.95, where it stops.
                if (this.fChargeAnimationSpeedMultiplier < 1.6f)
                {
                    fChargeAnimationSpeedMultiplier *= 1.25f;
                }

                // Restarting the animation applies the new warp from its first frame.
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection == 1 ? 34 : 35), Animation.CancelOptions.RestartIfPlaying);
                this.xOwner.xRenderComponent.fAnimationTimeWarp = fChargeAnimationSpeedMultiplier;
            }

            else if (xIns.xEvent.afAlterableValues[0] == 9)
            {
                IEffect xEff2;
                // Event 9: smoke at the jump target, mirrored when not facing direction 1.
                if (this.xOwner.byAnimationDirection == 1)
                {
                    Animation xAnim2 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/HulkSmash/Smoke"), new Vector2(-5, 47), 4, 10, 79, 79, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    xEff2 = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(this.v2JumpAttackTarget, xAnim2, new Vector2(0, 0), 100, 0, Vector2.One, RenderMaster.SubRenderLayer.Sorted));
                }
                else
                {
                    Animation xAnim2 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/HulkSmash/Smoke"), new Vector2(84, 47), 4, 10, 79, 79, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    xAnim2.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                    xEff2 = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(this.v2JumpAttackTarget, xAnim2, new Vector2(0, 0), 100, 0, Vector2.One, RenderMaster.SubRenderLayer.Sorted));
                }
                // Height -1 draws it under sorted sprites at that spot.
                xEff2.xRenderComponent.fVirtualHeight = -1;
            }
            
            else if (xIns.xEvent.afAlterableValues[0] == 10)
            {
                IEffect xEff2;
                if (this.xOwner.byAnimationDirection == 1)
                {
                    // Event 10: wall-smack effect. Its own instruction jumps it to frame 14 as
                    // soon as it starts.
                    Animation xAnim2 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/WallSmack/Right"), new Vector2(45, 73), 4, 20, 89, 102, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                new[]
                {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 14)),
                });
                    xEff2 = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, xAnim2, new Vector2(0, 0), 100, 0, Vector2.One, RenderMaster.SubRenderLayer.Sorted));
                }
                else
                {
                    Animation xAnim2 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/WallSmack/Right"), new Vector2(44, 73), 4, 20, 89, 102, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                new[]
                {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 14)),
                });
                    xAnim2.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                    xEff2 = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, xAnim2, new Vector2(0, 0), 100, 0, Vector2.One, RenderMaster.SubRenderLayer.Sorted));
                }
                xEff2.xRenderComponent.fVirtualHeight = -1;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 11)
            {
                // Event 11: rage burst smoke, then the glow.
                if (this.xOwner.byAnimationDirection == 1)
                {
                    Animation xAnim2 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/Berserk/Smoke"), new Vector2(121, 43), 4, 18, 231, 110, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, xAnim2, new Vector2(0, 0), 100, 0, Vector2.One, RenderMaster.SubRenderLayer.Sorted));
                }
                else
                {
                    Animation xAnim2 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/Berserk/Smoke"), new Vector2(110, 43), 4, 18, 231, 110, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    xAnim2.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                    Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, xAnim2, new Vector2(0, 0), 120, 0, Vector2.One, RenderMaster.SubRenderLayer.Sorted));
                }

                // Stored so that EndEnrage can remove the glow.
                this.xGlowWatcher = (ArbitraryGlowWatcher)Program.game._EntityMaster_AddWatcher(new ArbitraryGlowWatcher(this.xOwner.xRenderComponent, new Color(255, 95, 151), new Vector2(45 + 30, 80 + 60), 150, 150, 1.3f, 0.25f, 0.74f, 60));
                // Turns on the periodic rage smoke in OnUpdate.
                this.bEnragedEffects = true;
            }
        }

        /// <summary>
        /// Starts the snow toss. The throw itself happens in animation callback 1, and
        /// SnowballToss_FistSeed_Quick returns to Chillin after 40 frames.
        /// </summary>
        public void GoSnowThrow()
        {
            this.iCounter = 0;
            this.enCurrentAction = Action.SnowballToss_FistSeed_Quick;
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 80 : 81));

            // Only non-client roles pick the target and seed. Clients get both through
            // IntroToBossFight before calling this.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                v2SnowTossTarget = xPlayerLockedOnto.xTransform.v2Pos;
                // The seed is one of 0 to 999 from the logic RNG, so the toss layout is recorded
                // in the server's logic randomness.
                int rand = CAS.RandomInLogic.Next(1000);
                randSnowToss = new Random(rand);
                iSnowTossAmount = 4;
                // Reserves four consecutive spell IDs from the static pool, so clients create
                // seeds with the same IDs.
                iSnowTossIDStart = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += (ushort)iSnowTossAmount;
                SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.IntroToBossFight, iSnowTossIDStart, iSnowTossAmount, rand, v2SnowTossTarget.X, v2SnowTossTarget.Y);
            }
        }

        /// <summary>
        /// Starts a roll. SnowBallRoll_Startup hops for 60 frames before the roll proper begins.
        /// </summary>
        public void GoIntoRolling()
        {
            // Direction 1 rolls toward +X and down-diagonal: (1, 0.7) normalized is about (0.819,
            // 0.573). Any other direction mirrors X.
            if (xOwner.byAnimationDirection == 1)
                v2RandMoveDir = Utility.Normalize(new Vector2(1, 0.7f));
            else
                v2RandMoveDir = Utility.Normalize(new Vector2(-1, 0.7f));

            this.enCurrentAction = Action.SnowBallRoll_Startup;
            this.iCounter = 0;
            this.xOwner.xRenderComponent.SwitchAnimation(65);

            CAS.SoundSystem.PlayCue("ZhamlaFrosty_StartRollFromStanding", xOwner.xTransform.v2Pos);

            // Sends direction, X and Y so clients roll from the same point.
            SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.GoInRolling, xOwner.byAnimationDirection, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
        }

        /// <summary>
        /// Starts the slam jump. The intro version skips the sound, shader, floor ID reservation
        /// and broadcast, and drifts by whatever v2RandMoveDir the caller sets afterwards.
        /// </summary>
        public void GoIntoMegaJump(bool bIntroVersion = false)
        {
            this.enCurrentAction = Action.MegaJump_Startup;
            this.iCounter = 0;
            // Zeroed first so only the intro caller's later assignment makes MegaJump_Startup
            // drift.
            v2RandMoveDir = Vector2.Zero;
            if (!bIntroVersion)
            {
                CAS.SoundSystem.PlayCue("ZhamlaFrosty_CanonballJump", xOwner.xTransform.v2Pos);

                if (!Utility.IsWithinRange(xOwner.byAnimationDirection, 72, 73))
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 65 : 66));
                else
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 90 : 91));

                // The server reserves a fresh block of 100 floor IDs for SpawnIceFloor and sends
                // the start in PrepareMegaJump.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    iFrozenFloorID = DynamicEnvironment.iIDPool;
                    DynamicEnvironment.iIDPool += 100;
                }



                // Discards pixels below 0.8 alpha while airborne. TargetJump_InAir clears the
                // effect before landing.
                this.xOwner.xRenderComponent.SetEffect(Program.game.dsxEffects["DiscardAlphaLessThan"], 10);
                this.xOwner.xRenderComponent.dsfFloatShaderParameters["discardAlpha"] = 0.8f;

                this.rcShadow.fAlpha = 0.7f;
                this.rcShadow.fScale = 0.7f;
            }
            else
            {
                // The intro tag makes MegaJump_Startup skip the slam sound, and the burrow sound
                // plays 12 frames later instead.
                this.sSubAction = "introJump";
                Program.game._EntityMaster_AddWatcher(new PlaySoundCueAfterDelay("ZhamlaFrosty_RollBurrow_STEREO", 12));
            }

            // All colliders off and the boss untargetable and immune. Landing from the target jump
            // restores targeting and damage.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

            xOwner.xBaseStats.bUntargetable = true;
            xOwner.xBaseStats.bDamageIneffective = true;

            // Only the normal version is sent.
            if (!bIntroVersion)
            SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.PrepareMegaJump, iFrozenFloorID, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
        }

        /// <summary>
        /// Fires a ring of ice spikes. Each one is a visible fake spike with its own collider and
        /// handler watcher, plus an invisible bullet that deals the damage.
        /// </summary>
        public void SpawnIceSpikes()
        {
            // Here iExpirationTime is the number of spikes, 8, so fRotate is 2π/8, about 0.785
            // rad, between spikes.
            int iExpirationTime = 8; 
            float fSpeed = 6; 
            Vector2 v2Center = xOwner.xTransform.v2Pos - new Vector2(0, 0); 
            float fRotate = MathHelper.TwoPi / iExpirationTime; 

            float fDistFromCenter = 40;
            for (int i = 0; i < iExpirationTime; i++)
            { 
                Vector2 v2Unit = Utility.RadiansToVector2(fRotate * i); 
                // The ring is squashed vertically: a unit direction of (1, 0) spawns 40 to the
                // side, and (0, 1) spawns 26 below.
                Vector2 v2SpawnPos = v2Center + v2Unit * fDistFromCenter * new Vector2(1, 0.65f);

                // The visible spike moves outward at 6 per frame for 60 frames.
                var xBullet = (FakeIceSpikesWatcher)Program.game._EntityMaster_AddWatcher(new FakeIceSpikesWatcher(v2SpawnPos, v2Unit * fSpeed, 60));

                // Radius-8 collider on layer 30 only, handed to the visual spike.
                SoG.SphereCollider newSphere = new SoG.SphereCollider(8, Vector2.Zero, 0, null);
                newSphere.ibitLayers = Utility.CreateIntMask(new int[] { 30 });

                xBullet.SetCollider(newSphere);

                Program.game._EntityMaster_AddWatcher(new DadIceSpikeColliderHandlerWatcher(v2SpawnPos, newSphere.xMountTransform, 1, 72));

                // The damaging bullet is invisible (alpha 0), has radius 14, hits players and
                // neutrals, and travels at the same speed and direction as its fake spike.
                _EnemySpells_GenericStraightBullet xShot = (_EnemySpells_GenericStraightBullet)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_PhasemanRedBullet, xOwner, v2SpawnPos);
                xShot.bReflectableOnPerfectGuard = false;
                xShot.xRenderComponent.fAlpha = 0;
                (xShot.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 14;
                (xShot.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).ibitLayers = 1;
                xShot.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xShot.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);

                xShot.v2Direction = v2Unit;
                xShot.fVelocity = fSpeed;
                // Ends after 90 frames and collides with static geometry from frame 90.
                xShot.iDestroyAt = 90;
                xShot.iRegisterAgainstStaticAt = 90;

                xShot.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                // Crushes any shield, including a perfect guard, and knocks outward with a side
                // push of half the direction.
                xShot.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;

                xShot.xAttackPhasePlayer.xStats.v2SideKnockbackOverride = v2Unit * 0.5f;
                xShot.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2Unit;

                xShot.xAttackPhasePlayer.xStats.fKnockBack = 20;
                xShot.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 15;
                xShot.xAttackPhasePlayer.xStats.bKnockbackShieldRedistribution = false;
            }
        }

        /// <summary>
        /// Lays a frost field and a SlipperySurface around the slam point. Non-client roles also
        /// add a radius-75 shockwave.
        /// </summary>
        public void SpawnIceFloor() //based off elder/elderess frozen ground codes
        {
            // Lasts 350 frames, or 500 on any difficulty above 0.
            int iExpirationTime = 350 + (CAS.DifficultySetting > 0 ? 150 : 0);
            // The field is centred 10 units to +X of the boss.
            Vector2 v2VisualCenter = xOwner.xTransform.v2Pos + new Vector2(10, 0);
            int iWidth = 146;
            int iHeight = 144;
            // A 146 by 144 box around that centre.
            Rectangle rec = new Microsoft.Xna.Framework.Rectangle((int)(v2VisualCenter.X - iWidth / 2), (int)(v2VisualCenter.Y - iHeight / 2), iWidth, iHeight);

            // One frost cell every 10 units: 146 / 10 and 144 / 10 both give 14, so the grid is 14
            // by 14.
            int iWidthRng = rec.Width / 10;
            int iHeightRng = rec.Height / 10;

            for (int i = 0; i < iWidthRng; i++)
            {
                for (int j = 0; j < iHeightRng; j++)
                {
                    // Counts how many edges a cell is within two cells of. Cells near two edges,
                    // the 2 by 2 blocks at each corner, are skipped, leaving 196 − 16 = 180 cells.
                    if ((((i > 1) ? 0 : 1) + ((j > 1) ? 0 : 1) + ((i < iWidthRng - 2) ? 0 : 1) + ((j < iHeightRng - 2) ? 0 : 1)) < 2)
                    {

                        // Each cell is jittered by up to 5 in a random direction.
                        Vector2 v2Pos = (Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5 * (float)CAS.RandomInVisual.NextDouble()) + new Vector2(rec.X + i * 10, rec.Y + j * 10);
                        SortedAnimated eff = new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium, RenderMaster.SubRenderLayer.ShadowLayer, Level.WorldRegion.NotLoaded);
                        SortedAnimated eff2 = new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium, RenderMaster.SubRenderLayer.ShadowLayer, Level.WorldRegion.NotLoaded);

                        // Above and below frost layers share a position and both live for
                        // iExpirationTime.
                        Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(eff).xRenderComponent.AsAnimated(), 2 * 1, iExpirationTime));
                        Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(eff2).xRenderComponent.AsAnimated(), 2 * 1, iExpirationTime));
                    }
                }
            }

            Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -2), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_IceNovaTop, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -2), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_IceNovaBot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", this.xOwner.xTransform.v2Pos);

            //freezy surface time
            SlipperySurface xIceDoor = (SlipperySurface)Program.game._EntityMaster_AddDynamicEnvironment(iFrozenFloorID++, (DynamicEnvironmentCodex.ObjectTypes)396, v2VisualCenter, 0, 1);
            // The surface above used iFrozenFloorID and advanced it by one. Its radius-75 debuff
            // zone is centred on the boss, not on the visual centre.
            xIceDoor.colDebuffCollider = new SphereCollider(75, xOwner.xTransform.v2Pos, 0, xIceDoor);
            xIceDoor.colDebuffCollider.xOwnerObject = xOwner;
            xIceDoor.colDebuffCollider.ibitLayers = 1;
            // The surface dies after the same time as the frost visuals.
            xIceDoor.iDeath = iExpirationTime;

            // The shockwave is spawned only on non-client roles.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                _EnemySpells_ArbitraryCircularExplosion xSpell = ((SoG._EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpellBlank_Make_Circular_AoE, this.xOwner, this.xOwner.xTransform.v2Pos, false));

                // Layer 1 plus flag 15 for the shockwave's collider.
                xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
                xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, 15);
                xSpell.xAttackPhasePlayer.xStats.iBreakingPower = 100;
                // Breaking power 100, but DynamicEnvironment is taken off the hit layers, so the
                // blast does not hit environment objects.
                xSpell.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
                xSpell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                xSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                xSpell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                xSpell.xAttackPhasePlayer.xStats.fKnockBack = 45;
                (xSpell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 75;
                // 8-frame delay, and it crushes any shield except a perfect guard.
                xSpell.iDelay = 8; 
            }
        }

        /// <summary>
        /// Spawns one ice seed under a given spell ID, so the server and clients create the same
        /// instance. It grows at v2Target after iDelay frames, using v2Origin for Setup.
        /// </summary>
        public void SpawnHandSeed(ushort iSpellIDToUse, Vector2 v2Origin, Vector2 v2Target, int iDelay, bool bClientCompensate)
        {
            // The explicit ID is what keeps instances paired across the network. Callers reserve
            // these IDs from ISpellInstance.iIDPool.
            _EnemySpells_WinterElderIceSpike handGrab = ((_EnemySpells_WinterElderIceSpike)Program.game._EntityMaster_AddSpellInstance(iSpellIDToUse, SoG.SpellCodex.SpellTypes._EnemySkill_Winter_Elder_IceSpikes, this.xOwner, v2Target, false));
            handGrab.ibitColliderLayer = 2;
            handGrab.iDelay = iDelay;
            // On clients, compensation takes up to 10 frames off the delay: a 60-frame delay with
            // 14 frames of lag becomes 50.
            if (bClientCompensate && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                handGrab.iDelay -= Math.Min(10, CAS.ClientDelayInFrames);
            }
            handGrab.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            handGrab.xAttackPhasePlayer.xStats.fDamageModifier = 1.1f;
            handGrab.xAttackPhasePlayer.xStats.fKnockBack = 30;
            // Setup runs after the stats are set, and players and neutrals are added as targets
            // afterwards.
            handGrab.Setup(v2Origin, 0);
            handGrab.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            handGrab.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
        }

        /// <summary>
        /// Lays out iAmount seeds around v2TargetCenter with growing spread and random delays.
        /// Seeds outside recHomeRectangle are dropped, so fewer may spawn than the IDs reserved.
        /// </summary>
        public void SpawnMultipleHandSeeds(ushort iSpellIDStart, int iAmount, Vector2 v2TargetCenter, float fDeviationPerShot, int iDelayMin, int iDelayMax, Random rand, bool bSend = true)
        {
            List<KeyValuePair<Vector2, int> > dv2iTargetsAndDelays = new List<KeyValuePair<Vector2, int> >();

            for (int i = 0; i < iAmount; i++)
            {
                // Seed 0 lands exactly on the centre.
                Vector2 v2Target = v2TargetCenter;
                // Seed i is pushed i × fDeviationPerShot in a random direction: with 20, seed 3
                // lands 60 away.
                if (i > 0)
                    v2Target += Utility.RandomizeVector2Direction(rand) * fDeviationPerShot * i;

                // A direction is drawn for each seed after the first even when the seed is
                // rejected. A delay is drawn only for accepted seeds, and every machine replaying
                // a seed must follow the same pattern.
                if (recHomeRectangle.Contains(Utility.Vector2ToPoint(v2Target)))
                {
                    // With min 50 and max 70 the delay is 50 + Next(20), that is 50 to 69.
                    dv2iTargetsAndDelays.Add(new KeyValuePair<Vector2, int>(v2Target, iDelayMin + rand.Next(iDelayMax - iDelayMin)));
                }
            }

            // bSend is passed on as-is.
            SpawnMultipleHandSeeds(iSpellIDStart, dv2iTargetsAndDelays, bSend);
        }

        /// <summary>
        /// Spawns a prepared seed list under consecutive IDs and, when bSend is true, sends it in
        /// the SpawnIceSeeds layout.
        /// </summary>
        public void SpawnMultipleHandSeeds(ushort iSpellIDStart, List<KeyValuePair<Vector2, int> > dv2iTargetsAndDelays, bool bSend = true)
        {
            // Builds [start ID, count, then X, Y and delay for each seed], the layout the client's
            // SpawnIceSeeds handler reads back.
            List<float> fParams = new List<float>();
            fParams.Add(iSpellIDStart);
            fParams.Add(dv2iTargetsAndDelays.Count);
            for (int i = 0; i < dv2iTargetsAndDelays.Count; i++)
            {
                // IDs go out in list order, so seed k gets iSpellIDStart + k. bSend also switches
                // on client delay compensation.
                ushort Temp = iSpellIDStart; iSpellIDStart++; SpawnHandSeed(Temp, xOwner.xTransform.v2Pos, dv2iTargetsAndDelays[i].Key, dv2iTargetsAndDelays[i].Value, bSend);
                fParams.Add(dv2iTargetsAndDelays[i].Key.X);
                fParams.Add(dv2iTargetsAndDelays[i].Key.Y);
                fParams.Add(dv2iTargetsAndDelays[i].Value);
            }
            if (bSend)
                SendClientInstruction((byte)(ZhamlaActionHandler.InstructToClient.SpawnIceSeeds), fParams.ToArray());
        }

        /// <summary>
        /// Picks a random player with the logic RNG, falls back to the main character, and sends
        /// the choice by player number.
        /// </summary>
        public void ChangeTarget()
        {
            PlayerView xTarget = Program.game._Players_GetRandomPlayer(false, CAS.RandomInLogic);

            //Human player target check
            if (xTarget == null)
            {
                xTarget = Program.game.xGameSessionData.xMainCharacter;
            }

            xPlayerLockedOnto = xTarget.xEntity;

            this.SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.ChangeTarget, xTarget.xEntity.byPlayerNumberOnServer);
        }

        /// <summary>
        /// Client tick. After the normal update, while iClientDelayToCover is above 0 it runs one
        /// extra render and logic update per frame. With 8 frames to cover, the client runs at
        /// double speed for 8 frames.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();

            if (iClientDelayToCover > 0)
            {
                // bInCatchUpUpdate stops the extra update from triggering another one.
                if (!bInCatchUpUpdate)
                {
                    bInCatchUpUpdate = true;
                    this.xOwner.xRenderComponent.Update();
                    OnUpdate();
                    iClientDelayToCover--;
                    bInCatchUpUpdate = false;
                }
            }
        }

        /// <summary>
        /// Main per-frame logic, run by the server and by clients. Non-client roles make the random
        /// and timed decisions, and clients mostly follow instructions.
        /// </summary>
        public override void OnUpdate()
        {
            // An inactive behaviour does not even advance its counter.
            if (!this.bActive) return;
            
            this.iCounter++;
            
            // Rage timer, server only. It runs only while not enraged and while the fiesta state
            // is below 4.
            if (!bEnraged && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Only idle and walking frames count, so 400 frames spread across several rounds
                // can trigger rage.
                if (xZhamBag.iSummonFiestaState < 4)
                {
                    if (enCurrentAction == Action.Chillin || enCurrentAction == Action.GoingForNormalAttack)
                        iRageTimer++;
                }

                // Once the timer is full, rage starts the next time the boss is idle or walking,
                // never in the middle of another move.
                if (iRageTimer >= 400)
                {
                    if (enCurrentAction == Action.Chillin || enCurrentAction == Action.GoingForNormalAttack)
                    {
                        this.enCurrentAction = Action.StartEnrage;
                        this.iCounter = 0;

                        SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.StartRageMakeup);
                    }
                }
            }

            // Rage smoke on every third in-game frame, about 18 units above the boss with random
            // scatter.
            if (bEnragedEffects)
            {
                int iCountWhenCreateSmoke = (int)Program.game.xStateMaster.iInGameFrameUpdates;
                if (iCountWhenCreateSmoke % 3 == 0)
                {
                    var xEff = Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated
                        (
                        xOwner.xTransform.v2Pos + new Vector2(-5 + CAS.RandomInVisual.Next(10), -18) +
                        Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 15,
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_FrostySlide_SmokeSmall,
                        new Vector2(0, -1),
                        30,
                        4,
                        1,
                        RenderMaster.SubRenderLayer.Unregistered
                        ));
                    xEff.xRenderComponent.fVirtualHeight = -20;
                    // Drawn as a flat colour, picked at random between two tints, and scaled 0.8
                    // to 1.4.
                    xEff.xRenderComponent.SetEffect(Program.game.dsxEffects["RenderAsColor"], 10);
                    if (CAS.RandomInVisual.Next(2) == 0)
                        xEff.xRenderComponent.cColor = new Color(255, 95, 151);
                    else
                        xEff.xRenderComponent.cColor = new Color(182, 58, 182);

                    xEff.xRenderComponent.fScale = 0.8f + 0.6f * (float)CAS.RandomInVisual.NextDouble();
                }
            }

            // Past this point only living bosses run actions, while the rage smoke above stays
            // controlled by bEnragedEffects.
            if (this.bGonnaDie)
                return;

            // Falls back to the main character when no target is set.
            if (xPlayerLockedOnto == null)
            {
                xPlayerLockedOnto = Program.game.xGameSessionData.xMainCharacter.xEntity;
            }

            // Idle. Once the timer runs out, the server chooses the next move.
            if (this.enCurrentAction == Action.Chillin)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Timer = 40 + 10 × fiesta state, halved when enraged: state 2 gives 60, or 30
                    // when enraged.
                    int iTimer = 40;

                    if (xZhamBag != null)
                    {
                        iTimer += xZhamBag.iSummonFiestaState * 10;
                    }

                    if (bEnraged)
                        iTimer /= 2;

                    if (iCounter >= iTimer)
                    {
                        // Enraged bosses always walk in for another attack.
                        if (this.bEnraged)
                        {
                            ChangeTarget();
                            this.SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.GoForNormalAttack);
                            this.enCurrentAction = Action.GoingForNormalAttack;
                            this.iCounter = 0;
                            this.iTimeSinceAnimationSwitch = 12;
                            iSubState++;
                        }
                        else if (iSubState >= 4 && CAS.RandomInLogic.Next(4) <= iSubState - 4)
                        {
                            
                            // From 4 rounds on, the odds of a big move are (iSubState − 3)/4: 1 in
                            // 4 at 4, 2 in 4 at 5, and certain at 7.
                            ChangeTarget();

                            if (CAS.RandomInLogic.Next(2) == 0)
                                GoIntoMegaJump(false);
                            else
                                GoIntoRolling();

                            // -1 means five more normal rounds are needed before a big move is
                            // possible again.
                            iSubState = -1;
                        }
                        else
                        {
                            // Default: walk toward a freshly picked player.
                            ChangeTarget();

                            this.SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.GoForNormalAttack);
                            this.enCurrentAction = Action.GoingForNormalAttack;
                            this.iTimeSinceAnimationSwitch = 12;
                            this.iCounter = 0;
                            iSubState++;
                        }
                    }
                }
            }
            else if (this.enCurrentAction == Action.StartEnrage)
            {
                // Timeline for every role: rage loop sound and first animation at frame 1, second
                // at 56, third at 120.
                if (iCounter == 1)
                {
                    cueRageLoop = CAS.SoundSystem.PlayCue("ZhamlaFrosty_BerserkLoop", xOwner.xTransform);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 130 : 140));
                }
                if (iCounter == 56)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 132 : 142));
                }
                if (iCounter == 120)
                {
                  xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 136 : 146));
                }
                // At frame 160 the server commits the rage: 5 scripted actions, rage timer
                // cleared.
                if (iCounter == 160 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.iEnragedActions = 5;
                    this.enCurrentAction = Action.Chillin;
                    // 100 is already past the halved Chillin timer for ordinary fiesta states
                    // (state 3 gives 35), so the first enraged move starts on the next tick.
                    this.iCounter = 100;
                    this.iRageTimer = 0;
                    this.bEnraged = true;

                    SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.REALLYEnrage);
                }
            }

            else if (this.enCurrentAction == Action.GoingForNormalAttack)
            {
                // Walking toward the target. After iWait frames the server chooses a special move
                // unless a normal attack started first.
                float fSpeed = 1;
                int iWait = 60;

                if (bEnraged)
                {
                    iWait = 12;
                }

                // 60 frames normally, 12 when enraged. Only non-client roles decide.
                if (iCounter == iWait && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    iCounter = 0;
                    // Random pick: 0 charge, 1 target jump, 2 snow toss.
                    int i = CAS.RandomInLogic.Next(3);

                    // During rage the count overrides the pick: at 5, 4 or 3 a target jump, at 2 a
                    // snow toss, at 1 a charge.
                    if (iEnragedActions > 0)
                    {
                        if (iEnragedActions == 2)
                            i = 2;
                        else if (iEnragedActions == 1)
                            i = 0;
                        else
                            i = 1;
                    }

                    if (i == 0)
                    {
                        enCurrentAction = Action.BoarCharge_Prepare;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection == 1 ? 32 : 33));
                        // Reset so BoarCharge_Prepare recomputes the wind-up speed for this
                        // charge.
                        this.fChargeAnimationSpeedMultiplier = 1f;

                        // Sends direction and start position. Returning skips the walk code below
                        // for this frame.
                        SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.ChargeToTarget_Prepare, xOwner.byAnimationDirection, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
                        return;
                    }
                    else if (i == 1)
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(
                                    xOwner.xTransform.v2Pos,
                                    xOwner.xRenderComponent,
                                    Color.White,
                                    0.03f,
                                    0.7f,
                                    0f)).xRenderComponent.fVirtualHeight = 2;

                        this.enCurrentAction = Action.TargetJump_Prepare;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 67 : 68));
                        // A target jump uses up one enraged action here. The charge and the normal
                        // attack do so in their own states.
                        iEnragedActions--;

                        SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.SpecialAttack_GO, xOwner.byAnimationDirection, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
                        return;
                    }
                    else
                    {
                        // Snow toss also uses one enraged action.
                        GoSnowThrow();

                        iEnragedActions--;
                        return;
                    }
                }

                // Snow-toss fallback once 130 frames have passed in this state.
                if (iCounter == 130)
                {
                    GoSnowThrow();
                    return;
                }

                // Beyond 60 units the boss heads straight at the target.
                const float fMinDist = 60; //dist between them
                float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos);
                float iColliderDist = -1;

                Vector2 v2Goal; 
                
                if (fDistance > fMinDist)
                {
                    v2Goal = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                }
                else
                {
                    // Up close it aims at a spot 30 units to its own side of the target. For a
                    // boss at (100, 200) and a player at (130, 205), the spot is (100, 205) and
                    // iColliderDist is 5.
                    v2Goal = new Vector2(xOwner.xTransform.v2Pos.X > xPlayerLockedOnto.xTransform.v2Pos.X ? 1 : -1, 0);

                    Vector2 v2TargetCenter = xPlayerLockedOnto.xTransform.v2Pos + v2Goal * 30;

                    iColliderDist = Vector2.Distance(v2TargetCenter, xOwner.xTransform.v2Pos);

                    v2Goal = Utility.Normalize(v2TargetCenter - xOwner.xTransform.v2Pos);
                }

                // Only non-client roles move the boss. Clients follow through position sync,
                // switched on by the GoForNormalAttack instruction.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    xOwner.xTransform.v2Pos += v2Goal * fSpeed;

                iTimeSinceAnimationSwitch++;
                ushort iIdealAnimation = xOwner.xRenderComponent.iActiveAnimation;

                if (fSpeed >= 2f)
                {
                    iIdealAnimation = (ushort)(v2Goal.X > 0 ? 4 : 6);

                    if (xOwner.xRenderComponent.iActiveAnimation == 5 || xOwner.xRenderComponent.iActiveAnimation == 7)
                        iIdealAnimation++;       
                }
                else
                {
                    // fSpeed is 1 here, so the walk animation depends only on the sign of the
                    // goal's X.
                    iIdealAnimation = (ushort)(v2Goal.X > 0 ? 30 : 31);
                }

                // Animation changes at most every 12 frames.
                if (iTimeSinceAnimationSwitch >= 12)
                {
                    if (iIdealAnimation != xOwner.xRenderComponent.iActiveAnimation)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(iIdealAnimation);
                        iTimeSinceAnimationSwitch = 0;
                    }
                }

                // Normal attacks start only on non-client roles, and only from the close-range
                // branch where iColliderDist was set.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (iColliderDist >= 0)
                    {
                        const float fStopDist = 10;

                        // Within 10 units of the side spot the swing begins. In the example above,
                        // 5 starts it.
                        if (iColliderDist <= fStopDist)
                        {
                            this.bAttackInProgress = true;
                            iAttacks++;
                            
                            // Enraged swings queue two follow-ups.
                            if (bEnraged)
                                iComboAttacks = 2;

                            iCounter = 0;

                            // The swing faces the player, snapped to the nearest animation
                            // direction.
                            byte byCurJump = Utility.ConvertV2DirectionToClosestAnimationDirection(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);

                            // Parity alternates between two swing animations. Enraged and normal
                            // swings use different base numbers.
                            if (iAttacks % 2 == 0)
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(bEnraged ? 8 + byCurJump : 108 + byCurJump));
                            else
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(bEnraged ? 12 + byCurJump : 112 + byCurJump));

                            // Sends the chosen animation, position and combo count for the client
                            // to replay.
                            SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.NormalAttack, xOwner.xRenderComponent.iActiveAnimation, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, iComboAttacks);

                            this.enCurrentAction = Action.NormalAttack;
                        }
                    }
                }
            }
            else if (this.enCurrentAction == Action.NormalAttack)
            {
                // Follow-up swings: each waits 24 frames and for the previous swing's impact
                // callback.
                if (iComboAttacks > 0)
                {
                    if (iCounter >= 24 && !bAttackInProgress)
                    {
                        this.bAttackInProgress = true;
                        iAttacks++;
                        // Follow-ups use the 8 and 12 bases plus the current direction, whether or
                        // not the boss is enraged.
                        if (iAttacks % 2 == 0)
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection));
                        else
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + xOwner.byAnimationDirection));

                        // The counter resets with each follow-up, so the 60-frame recovery below
                        // starts after the last one.
                        iComboAttacks--;

                        iCounter = 0;
                    }
                }
                else
                {
                    // 60 frames after the final swing the boss goes back to idle.
                    if (iCounter == 60)
                    {
                        this.enCurrentAction = Action.Chillin;
                        this.iCounter = 0;

                        if (this.bEnraged)
                        {
                            // A normal attack uses up two enraged actions but never jumps from
                            // above 1 straight to 0: 5 → 3 → 1, and the attack after that calls
                            // EnragedActionDone to end the rage.
                            if (this.iEnragedActions == 1)
                            {
                                this.EnragedActionDone();
                            }
                            else
                            {
                                iEnragedActions -= 2;
                                if (iEnragedActions < 1)
                                    iEnragedActions = 1;
                            }
                        }
                    }
                }
            }
            
            else if (this.enCurrentAction == Action.MegaJump_Startup)
            {
                // Rise speed falls from 3.9 per frame to 0 at frame 40. The total lift over frames
                // 1 to 39 is 156 − 78 = 78 units of render offset.
                float fStrength = Math.Max(0, 4f - (this.iCounter / 10f));
                this.xOwner.xRenderComponent.v2OffsetRenderPos.Y -= fStrength;

                // Only the intro jump has a non-zero drift, set by its caller.
                if (v2RandMoveDir != Vector2.Zero)
                    this.xOwner.xTransform.v2Pos += v2RandMoveDir;

                // After 70 frames the boss starts falling.
                const int iCooldown = 70;
                if (iCounter == iCooldown)
                {
                    this.enCurrentAction = Action.MegaJump_Crashdown;
                    this.iCounter = 0;

                    // Skipped for the intro jump, which has its own delayed sound. The sub-action
                    // is then cleared.
                    if (sSubAction != "introJump")
                        CAS.SoundSystem.PlayCue("ZhamlaFrosty_CanonballSlam", xOwner.xTransform.v2Pos);

                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 63 : 64));
                    sSubAction = "";
                }
            }
            else if (this.enCurrentAction == Action.MegaJump_Crashdown)
            {
                // A ghost image is left every frame of the fall.
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(
                                        xOwner.xTransform.v2Pos,
                                        xOwner.xRenderComponent));
                // Falls 11 units per frame: from -78 it lands on the 8th frame.
                this.xOwner.xRenderComponent.v2OffsetRenderPos.Y += 11;
                // The landing snaps the offset to 0 and goes to Hidden. iCounter is not reset, so
                // Hidden's timings count from the start of the fall.
                if (this.xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                {
                    this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    this.enCurrentAction = Action.Hidden;

                    CAS.Camera.SetShake(46);

                    // Frost field and spike ring, on every role. The floor ID comes from the block
                    // reserved for this jump.
                    SpawnIceFloor();
                    SpawnIceSpikes();

                    var xAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/Assist/Impact"), new Vector2(66, 82), 4, 11, 113, 107, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnim));
                    xEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                    xEffect.bDestroyAtEnd = false;
                    Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xEffect.xRenderComponent, 40, 100, xEffect));

                    // Non-client roles add four ice seeds around the target with 20 units of
                    // spread and delays of 50 to 69, then reserve the IDs.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        const int iAmount = 4;
                        SpawnMultipleHandSeeds(ISpellInstance.iIDPool, iAmount, xPlayerLockedOnto.xTransform.v2Pos, 20, 50, 70, CAS.RandomInLogic);
                        ISpellInstance.iIDPool += iAmount;
                    }

                    // Hides the boss under its burrow animation and shadow. The transform is
                    // parked far off the field so nothing collides with it.
                    xOwner.xRenderComponent.SwitchAnimation(94);

                    rcShadow.fAlpha = 0f;

                    xOwner.xTransform.SetBoth(new Vector2(-100, -1000));

                }
            }
            else if (this.enCurrentAction == Action.Hidden)
            {
                // Stays underground for 135 frames, or 440 after the intro roll. Emergence is
                // prepared 51 frames earlier.
                int iCagedTime = 135;
                const int iStartUnleashTime = 51;

                if (this.bGoIntoSuperSlamAfterThisRoll)
                    iCagedTime = 250 + 190;
                
                // 84 frames in, or 389 after the intro roll: pick the exit and landing spots. This
                // runs on every role.
                if (iCounter == iCagedTime - iStartUnleashTime)
                {
                    this.v2PlayerPosAtStartTrack = xPlayerLockedOnto.xTransform.v2Pos;
                    this.v2JumpAttackTarget = xPlayerLockedOnto.xTransform.v2Pos;

                    // The landing target is the player's position clamped into recHomeRectangle.
                    this.v2JumpAttackTarget.X = MathHelper.Clamp(this.v2JumpAttackTarget.X, recHomeRectangle.Left, recHomeRectangle.Right);
                    this.v2JumpAttackTarget.Y = MathHelper.Clamp(this.v2JumpAttackTarget.Y, recHomeRectangle.Top, recHomeRectangle.Bottom);

                    int iDistFromTarget = 170;
                    // Targets with X above 320 get the boss coming from -X; it lands 40 short of
                    // the player on the side it comes from.
                    Vector2 v2ReverseR = new Vector2((this.v2JumpAttackTarget.X > 320) ? 1 : -1, 0);
                    if (v2ReverseR.X > 0)
                        this.v2JumpAttackTarget.X -= 40;
                    else
                        this.v2JumpAttackTarget.X += 40;

                    // (320, 358), named v2ScreenCenter, is the fixed reference used for the
                    // vertical lean.
                    Vector2 v2ScreenCenter = new Vector2(320, 358);
                    // The vertical part of the direction from the reference is halved, flattening
                    // the approach angle.
                    var v2 = Utility.Normalize(v2JumpAttackTarget - v2ScreenCenter);
                    v2.Y = v2.Y / 2f;

                    v2ReverseR = Utility.Normalize(new Vector2(v2ReverseR.X, v2.Y));
                    // The source is 170 back along that line. A target of (400, 300) moves to
                    // (360, 300), the direction (1, -0.412) normalizes to (0.925, -0.381), and the
                    // source lands near (202.8, 364.8).
                    this.v2JumpAttackSource = v2JumpAttackTarget - v2ReverseR * iDistFromTarget;

                    // The dig-up marker shows where the boss will surface. It is kept until
                    // emergence destroys it.
                    Animation xFake = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/Cannonball/DigAppear"), new Vector2(29, 14), 4, 9, 56, 22, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new[]{new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtFrame, 9, 2), new AnimInsEvent(AnimInsEvent.EventType.InsertTypeB, 7))});
                    xDigAppearEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2JumpAttackSource, xFake));
                    xDigAppearEffect.bDestroyAtEnd = false;
                    xDigAppearEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                }

                // From 12 frames after the marker until emergence, snow flecks spray from the exit
                // point.
                if (iCounter > iCagedTime - iStartUnleashTime + 12 && iCounter < iCagedTime)
                {
                    int iMax = iStartUnleashTime;
                    int iCountDifference = 6;
                    if (iCounter - (iCagedTime - iStartUnleashTime) > iMax / 2)
                        iCountDifference = 3;
                    else if (iCounter - (iCagedTime - iStartUnleashTime) > iMax / 4)
                        iCountDifference = 4;

                    // The final interval is 2 frames, so a fleck spawns on every even frame.
                    iCountDifference = 2;

                    if (iCounter % iCountDifference == 0)
                    {
                        SortedAnimated.SortedAnimatedEffects eff = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_SnowParticle_Big;
                        switch (CAS.RandomInVisual.Next(2))
                        {
                            case 0:
                                eff = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_SnowParticle_Mid;
                                break;
                            case 1:
                                eff = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_SnowParticle_Fade;
                                break;
                            default:
                                eff = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_SnowParticle_Big;
                                break;
                        }

                        Vector2 v2Offset = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                        // Same fleck pattern as CreateSnowParticles, centred on
                        // v2JumpAttackSource.
                        Vector2 v2End = v2JumpAttackSource + new Vector2(0, 0) + v2Offset * 10 + new Vector2(-22 + CAS.RandomInVisual.Next(44), 0);
                        v2Offset = Utility.Normalize(v2End - v2JumpAttackSource);
                        float per = (float)CAS.RandomInVisual.NextDouble();
                        var xSnowParticleGround = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2End, eff, v2Offset * (1f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 1.5f), 35 + (int)(25f * per), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered)) as SortedAnimated;
                        xSnowParticleGround.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                        // 20 above the boss's height, higher than normal flecks.
                        xSnowParticleGround.xRenderComponent.fVirtualHeight += 20; //higher than the boss!
                        ((xSnowParticleGround.xRenderComponent) as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + per * 0.6f;
                    }
                }

                // Emergence, server side. Clients do the same work in JumpToTarget_Go_Makeup.
                if (iCounter == iCagedTime)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        if (xDigAppearEffect != null)
                        {
                            xDigAppearEffect.bToBeDestroyed = true;
                        }
                        
                        Animation xAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/FrostyFriend/Assist/Impact"), new Vector2(66, 82), 4, 11, 113, 107, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);
                        SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2JumpAttackSource, xAnim));
                        xEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                        xEffect.bDestroyAtEnd = false;
                        Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xEffect.xRenderComponent, 40, 100, xEffect));

                        // The intro slam is over, so later hides use the normal duration.
                        this.bGoIntoSuperSlamAfterThisRoll = false;

                        // The target is picked again because the player may have moved since the
                        // marker appeared. It is clamped the same way.
                        v2JumpAttackTarget = xPlayerLockedOnto.xTransform.v2Pos;
                        
                        v2JumpAttackTarget.X = MathHelper.Clamp(v2JumpAttackTarget.X, recHomeRectangle.Left, recHomeRectangle.Right);
                        v2JumpAttackTarget.Y = MathHelper.Clamp(v2JumpAttackTarget.Y, recHomeRectangle.Top, recHomeRectangle.Bottom);

                        // Lands 40 short on the side the boss comes from, judged against the
                        // source this time.
                        Vector2 v2Dir = new Vector2((this.v2JumpAttackTarget.X > this.v2JumpAttackSource.X) ? 1 : -1, 0);
                        if (v2Dir.X > 0)
                            v2JumpAttackTarget.X -= 40;
                        else
                            v2JumpAttackTarget.X += 40;

                        // Colliders come back on for the jump, with movement kept ghost until
                        // landing.
                        xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                        xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);

                        // Teleports from the parked position to the exit point.
                        xOwner.xTransform.SetBoth(this.v2JumpAttackSource);

                        xOwner.xRenderComponent.SwitchAnimation((ushort)(v2Dir.X > 0 ? 70 : 71));
                        rcShadow.fAlpha = 1f;

                        // Four more seeds at the player's current spot with 25 units of spread.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            int iAmount = 4;
                            SpawnMultipleHandSeeds(ISpellInstance.iIDPool, iAmount, this.xPlayerLockedOnto.xTransform.v2Pos, 25, 50, 70, CAS.RandomInLogic);
                            ISpellInstance.iIDPool += (ushort)iAmount;
                        }

                        CAS.Camera.SetShake(30);

                        // 40 frames in the air for this jump, sent to clients along with the
                        // target.
                        iJumpAttackTime = 40;
                    

                        SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.JumpToTarget_Go_Makeup, v2JumpAttackTarget.X, v2JumpAttackTarget.Y, iJumpAttackTime);
                        this.enCurrentAction = Action.TargetJump_InAir;
                        this.iCounter = 0;

                        rcShadow.fAlpha = 1f;
                    }
                }
            }
            else if (this.enCurrentAction == Action.TargetJump_Prepare)
            {
                // Prepares a target jump: 50 frames normally, 10 enraged.
                int iPrepTime = 50;
                int iTrueImprecision = 8;

                if (bEnraged)
                    iPrepTime = 10;

                // Eight frames before the end, the player's position is recorded.
                if (iCounter == iPrepTime - iTrueImprecision)
                {
                    v2PlayerPosAtStartTrack = xPlayerLockedOnto.xTransform.v2Pos;
                }
                // Six frames before the end, the server locks the target: clamped into
                // recHomeRectangle and pulled 40 back toward the boss.
                if (iCounter == iPrepTime - 6 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    v2JumpAttackTarget = xPlayerLockedOnto.xTransform.v2Pos;
                    v2JumpAttackTarget.X = MathHelper.Clamp(v2JumpAttackTarget.X, recHomeRectangle.Left, recHomeRectangle.Right);
                    v2JumpAttackTarget.Y = MathHelper.Clamp(v2JumpAttackTarget.Y, recHomeRectangle.Top, recHomeRectangle.Bottom);

                    // Only the sign of the X gap counts, so the boss always lands beside the
                    // player, never on them.
                    Vector2 v2Dir = new Vector2((this.v2JumpAttackTarget.X > this.xOwner.xTransform.v2Pos.X) ? 1 : -1, 0);

                    v2JumpAttackTarget = v2JumpAttackTarget - (v2Dir * 40);

                    var xDirToJump = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir);

                    Vector2 v2Dir2 = Utility.Normalize(v2JumpAttackTarget - this.xOwner.xTransform.v2Pos);

                    // The jump starts from the current position.
                    this.v2JumpAttackSource = this.xOwner.xTransform.v2Pos;

                    xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);

                    if (!Utility.IsWithinRange(xOwner.byAnimationDirection, 72, 73))
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 65 : 66));
                    else
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 90 : 91));
                    // The take-off plays at 1.25 speed, matching the client instruction.
                    this.xOwner.xRenderComponent.fAnimationTimeWarp = 1.25f;

                    // 35 frames of air time, 18 when enraged.
                    this.iJumpAttackTime = 35;

                    if (bEnraged)
                        this.iJumpAttackTime = 18;

                    this.enCurrentAction = Action.TargetJump_PreparePart2;
                    this.iCounter = 0;

                    // Sends target, air time and direction. Clients take their own position as the
                    // source.
                    SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.JumpToTarget_Prepare, v2JumpAttackTarget.X, v2JumpAttackTarget.Y, iJumpAttackTime, xOwner.byAnimationDirection);
                }
            }
            else if (this.enCurrentAction == Action.TargetJump_PreparePart2)
            {
                // Take-off sound on frame 1, airborne after 6 frames.
                if (this.iCounter == 1)
                {
                    CAS.SoundSystem.PlayCue("ZhamlaFrosty_JumpAttackJump", xOwner.xTransform);
                }

                if (this.iCounter == 6)
                {
                    this.enCurrentAction = Action.TargetJump_InAir;
                    this.iCounter = 0;
                }
            }
            else if (this.enCurrentAction == Action.TargetJump_InAir)
            {
                // Air progress runs from 0 to 1 over iJumpAttackTime frames.
                float fPercentDelta = iCounter / (float)iJumpAttackTime;
                // The height curve uses the full progress. The position uses the same curve at
                // half progress.
                float fHeightPercent = Utility.Percent_RealAndragrad(fPercentDelta);
                fPercentDelta = Utility.Percent_RealAndragrad(fPercentDelta * 0.5f);
                // Position lerps from source to target by the eased fraction.
                this.xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpAttackSource, v2JumpAttackTarget, fPercentDelta);

                // The shadow shrinks as the boss rises: 0.7 on the ground, 0.4 at full height.
                rcShadow.fScale = 0.7f - fHeightPercent * 0.3f;

                // Lifts the sprite up to 50 units, but only while one of the jump animations (70
                // to 73) is playing.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 70, 73))
                {
                    this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = -50 * fHeightPercent;
                }

                // Smash sound 9 frames before landing.
                if (this.iCounter == iJumpAttackTime - 9)
                {
                    CAS.SoundSystem.PlayCue("ZhamlaFrosty_JumpAttackSmash", xOwner.xTransform);
                }
                
                // From 11 frames before landing, the landing animation is shown and the mega-jump
                // alpha shader is cleared.
                if (this.iCounter >= iJumpAttackTime - 11 && !Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 72, 73))
                {
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection == 1 ? 72 : 73));
                    this.xOwner.xRenderComponent.ClearEffect();
                }
                else if (this.iCounter == iJumpAttackTime)
                {
                    // On the landing frame the animation has already switched, so the first branch
                    // is false and this one runs.
                    rcShadow.fAlpha = 0f;
                    // The boss becomes targetable and damageable again, ending the immunity set by
                    // GoIntoMegaJump.
                    this.xOwner.xBaseStats.bUntargetable = false;
                    this.xOwner.xBaseStats.bDamageIneffective = false;

                    CreateSnowParticles(xOwner.xTransform.v2Pos, 14, 22);
                    CAS.Camera.SetShake(44);

                    this.enCurrentAction = Action.TargetJump_End;
                    this.iCounter = 0;

                    this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    // Solid again after landing.
                    xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.NonGhost);
                }
            }
            else if (this.enCurrentAction == Action.TargetJump_End)
            {
                // Waits 30 frames after landing, or 8 when enraged.
                int iWhenStartIdle = 30;
                if (bEnraged)
                    iWhenStartIdle = 8;

                if (this.iCounter == iWhenStartIdle)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection == 1 ? 74 : 75));
                    this.enCurrentAction = Action.Chillin;
                    // -8 adds eight more frames of idle.
                    this.iCounter = -8;
                }
            }
            else if (this.enCurrentAction == Action.SnowballToss_FistSeed_Quick)
            {
                // The snow toss lasts 40 frames. The seeds themselves come from animation callback
                // 1.
                if (this.iCounter == 40)
                {
                    this.enCurrentAction = Action.Chillin;
                    this.iCounter = 0;
                }
            }
            else if (this.enCurrentAction == Action.SnowBallRoll_Startup)
            {
                // Roll hop: animation pace rises from 0.7 to 1.7 over 30 frames while the sprite
                // hops up to 30 units over 60 frames.
                int iLifeTime = 60;
                float fWarp = Math.Min(0.3f, (iCounter / 30f) * 0.3f);

                this.xOwner.xRenderComponent.fAnimationTimeWarp = 0.7f + Math.Min(1f, iCounter / 30f) * 1f;
               
                this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = -Utility.Percent_RealAndragrad(iCounter / (float)iLifeTime) * 30;

                // At frame 60 the roll proper starts.
                if (iCounter == iLifeTime)
                {
                    cueRollLoop = CAS.SoundSystem.PlayCue("ZhamlaFrosty_RollLoop", xOwner.xTransform);
                    // The roll loop is registered as pausable so it pauses with the game.
                    CAS.SoundSystem.RegisterAsPausable(cueRollLoop);

                    this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    // Guard up for the whole roll. It is cleared at roll end or when the intro
                    // roll chains into its slam.
                    xOwner.xBaseStats.bUltimateGuard = true;
                    this.enCurrentAction = Action.SnowBallRoll_Going;
                    this.iCounter = 0;


                    // Movement goes ghost and the contact hitbox is registered.
                    xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);

                    if (this.xSnowBallBounceAP != null)
                        this.xSnowBallBounceAP.RegisterCurrent();
                }
            }
            else if (this.enCurrentAction == Action.SnowBallRoll_Going)
            {
                // Roll speed. Before the first wall it is 16 − counter/30 × 10: 16 at first, 6 at
                // 30 frames, 0 at 48. After a wall it is a flat 6.
                float fSpeed = 6f;

                if (!bHasHitFirstWallInBounce)
                    fSpeed = 16f - (this.iCounter / 30f) * 10f;
                else if (sSubAction == "IntroRoll")
                {
                    // The intro roll ramps from 2 to the cap of 6 over 20 frames.
                    fSpeed = Math.Min(fSpeed, 2 + 4 * (iCounter / 20f));
                }
                this.xOwner.xTransform.v2Pos += v2RandMoveDir * fSpeed;

                // Hits push along the roll with 0.7 of it as side knockback.
                if (xSnowBallBounceAP != null)
                {
                    xSnowBallBounceAP.xStats.v2AttackDirectionOverride = v2RandMoveDir;
                    xSnowBallBounceAP.xStats.v2SideKnockbackOverride = v2RandMoveDir * 0.7f;
                }

                #region dust trail
                // Two dust puffs per frame, attached to the boss's transform within an ellipse 20
                // wide and 12 tall, shifted 3 down.
                for (int i = 0; i < 2; i++)
                {
                    SortedAnimated.SortedAnimatedEffects eff = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_FrostySlide_SmokeBig;
                    if (CAS.RandomInVisual.Next(2) == 0)
                        eff = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_FrostySlide_SmokeSmall;
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, eff, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));


                    xEffect.xRenderComponent.fVirtualHeight = -1; //safety
                    xEffect.xRenderComponent.xTransform = xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 20 * new Vector2(1f, 0.6f) + new Vector2(0, 3);
                }

                CreateSnowParticles(xOwner.xTransform.v2Pos, 1);

                // Before the first wall, two more puffs are left 4 units behind and fast-forwarded
                // 12 ticks.
                if (!bHasHitFirstWallInBounce)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects eff = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_FrostySlide_SmokeBig;
                        if (CAS.RandomInVisual.Next(2) == 0)
                            eff = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_FinalZhamla_FrostySlide_SmokeSmall;
                        SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos - v2RandMoveDir * 4, eff, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xEffect.xRenderComponent.fVirtualHeight = -1; //safety
                        xEffect.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 20 * new Vector2(1f, 0.6f) + new Vector2(0, 3);
                        xEffect.xRenderComponent.AsAnimated().fPassedTicks = 12;
                    }
                }
                #endregion

                // The ghost trail is slightly stronger before the first wall.
                float fAlpha = bHasHitFirstWallInBounce ? 0.3f : 0.38f;

                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(
                        xOwner.xTransform.v2Pos,
                        xOwner.xRenderComponent,
                        0.03f,
                        fAlpha,
                        0f));
            }
            else if (this.enCurrentAction == Action.SnowBallRoll_End)
            {
                // Roll end: animation pace falls from 1.7 to a floor of 1.0 by frame 21 while the
                // sprite hops up to 30 units over 60 frames.
                int iLifeTime = 60;
                float fWarp = Math.Max(0.05f, (1f) * (iCounter / 30f) * 0.3f);
          
                this.xOwner.xRenderComponent.fAnimationTimeWarp = 0.7f + Math.Max(0.3f, 1 - iCounter / 30f) * 1f;

                this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = -Utility.Percent_RealAndragrad(iCounter / (float)iLifeTime) * 30;

                // At frame 60 the boss stands up and everything the roll changed is reset.
                if (iCounter == iLifeTime)
                {
                    this.rcShadow.fAlpha = 0f;
                    this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    this.enCurrentAction = Action.Chillin;
                    sSubAction = "";
                    // -120 gives 120 extra idle frames before the Chillin timer.
                    this.iCounter = -120;
                    this.xOwner.xRenderComponent.fRotation = 0f;
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 1 : 3));
                    // Guard off and wall flag reset, so the next roll decays its speed again.
                    xOwner.xBaseStats.bUltimateGuard = false;
                    this.bHasHitFirstWallInBounce = false;
                    xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.NonGhost);
                }
            }
            else if (this.enCurrentAction == Action.BoarCharge_Prepare)
            {
                // Wind-up length: 104 − 10 × difficulty, at least 44, then halved when enraged.
                // Difficulty 2 enraged gives 84, then 42.
                int iPrepare = 104;
                iPrepare -= CAS.DifficultySetting * 10;
                iPrepare = Math.Max(44, iPrepare);
                if (bEnraged)
                {
                    iPrepare /= 2;
                }
                const int iTestInBlockLikeOldVersion = 14;

                // Tracking stops 14 frames before the end of the wind-up. With 42, the boss locks
                // its direction at frame 28.
                int iActLateFormerSituationCounter = iPrepare - iTestInBlockLikeOldVersion;

                // Set once per charge by integer division: 104/104 gives 1 (checked again next
                // frame with the same result) and 104/42 gives 2.
                if (fChargeAnimationSpeedMultiplier == 1)
                {
                    this.fChargeAnimationSpeedMultiplier = 104 / iPrepare;
                }

                // Tracking runs only once callback 8 has switched to the looping wind-up
                // animations (34 and 35).
                if (iCounter < iActLateFormerSituationCounter && xPlayerLockedOnto != null && Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 34, 35))
                {
                    // The animation position is kept so turning around does not restart the
                    // wind-up cycle.
                    float fOldAnimCount = this.xOwner.xRenderComponent.fPassedTicks;

                    // The charge direction follows the player until the lock.
                    Vector2 v2Dir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    v2RandMoveDir = v2Dir;
                    this.xOwner.xRenderComponent.fAnimationTimeWarp = this.fChargeAnimationSpeedMultiplier;

                    ushort iIdealAnim = (ushort)(v2Dir.X > 0 ? 34 : 35);

                    // When facing flips, the other animation is started at the same tick and pace,
                    // and updated to match.
                    if (iIdealAnim != this.xOwner.xRenderComponent.iActiveAnimation)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(iIdealAnim);
                        this.xOwner.xRenderComponent.fPassedTicks = fOldAnimCount;
                        this.xOwner.xRenderComponent.fAnimationTimeWarp = fChargeAnimationSpeedMultiplier;
                        this.xOwner.xRenderComponent.GetCurrentAnimation().Update(fOldAnimCount);
                    }
                }
                else
                {
                    // At the lock the server sends the final direction. Clients run
                    // BoarCharge_PreparePart2 from ChargeStart_GO_HUURRR.
                    if (iCounter == iActLateFormerSituationCounter && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    { 
                        for (int i = 0; i < 10; i++)
                        {
                            var xEff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -25), SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2RandMoveDir * i, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                            xEff.xRenderComponent.fScale = 0.4f;
                        }

                        this.enCurrentAction = Action.BoarCharge_PreparePart2;
                        this.iCounter = 0;

                        Program.game.xSoundSystem.PlayCue("DalbedexPlotting", xOwner.xTransform.v2Pos);

                        SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.ChargeStart_GO_HUURRR, v2RandMoveDir.X, v2RandMoveDir.Y);
                    }
                }
               
            }
            else if (this.enCurrentAction == Action.BoarCharge_PreparePart2)
            {
                // After 14 more frames the boss starts running and any startup cue is stopped.
                if (this.iCounter == 14)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection == 1 ? 36 : 37));
                    this.enCurrentAction = Action.BoarCharge_GO;
                    this.iCounter = 0;
                    if (this.cueChargeStartup != null)
                    {
                        this.cueChargeStartup.Stop();
                        this.cueChargeStartup = null;
                    }

                    Program.game.xSoundSystem.PlayCue("ZhamlaFrosty_ChargeAttack_Run", xOwner.xTransform);
                }
            }
            else if (this.enCurrentAction == Action.BoarCharge_GO)
            {
                // Speed = 5 + difficulty/2 (+2 when enraged), times the owner's movement speed.
                // Difficulty 2 enraged gives 8.
                float fSpeed = 5;

                fSpeed += CAS.DifficultySetting / 2f;
                if (bEnraged)
                {
                    fSpeed += 2;
                }

                CreateSnowParticles(xOwner.xTransform.v2Pos, 1 + CAS.RandomInVisual.Next(2));

                this.xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed * fSpeed;

                // Frame 3: the server builds and registers the charge hitbox.
                if (this.iCounter == 3)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xChargeAP = new AttackPhase(xOwner);
                        xChargeAP.lenLayers.Add(Collider.ColliderLayers.Players);
                        xChargeAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                        // DynamicEnvironment is among the hit layers, so the charge can also
                        // strike environment objects.
                        xChargeAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                        // A radius-20 sphere 5 units ahead of the boss, on its current collider
                        // layers.
                        Vector2 v2Offset = v2RandMoveDir * 5;
                        SoG.SphereCollider newBox = new SoG.SphereCollider(20, v2Offset, xOwner.xTransform, 10000, xOwner);

                        xChargeAP.lxCurrentColliders.Add(newBox);
                        newBox.xAttackPhase = xChargeAP;
                        newBox.bIsLarge = false;
                        newBox.bIsFlying = false;
                        newBox.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;

                        xChargeAP.xStats.iBreakingPower = 9;
                        xChargeAP.xStats.fKnockBack = 35;
                        xChargeAP.xStats.fKnockBackOnPerfectGuard = 12;
                        xChargeAP.xStats.v2SideKnockbackOverride = v2RandMoveDir * 0.7f;
                        // Damage is the base attack plus 20. It crushes any shield except a
                        // perfect guard, so a perfect guard is left to OnAttackHit's bounce.
                        xChargeAP.xStats.iBaseDamage = 20 + xOwner.xBaseStats.iBaseATK;
                        xChargeAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                        xChargeAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                        xChargeAP.xStats.enAttackType = AttackStats.Type.Physical;
                        xChargeAP.xStats.bKnockbackShieldRedistribution = false;
                        xChargeAP.xStats.sAttackHandle = "CrabbyCharge";
                        xChargeAP.xStats.bNonDamaging = xOwner.bNonDamaging;

                        xChargeAP.RegisterCurrent();

                    }
                }

                // Ground smoke 10 units behind, jittered by ±3.
                IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos - v2RandMoveDir * 10 + new Vector2(-3 + Program.GetTheGame().randomInVisual.Next(7), -3 + Program.GetTheGame().randomInVisual.Next(7) + 2), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                // Ghost trail on every other frame from frame 6.
                if (this.iCounter >= 6)
                    if (this.iCounter % 2 == 0)
                    {
                        var xGhost = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(
                xOwner.xTransform.v2Pos,
                xOwner.xRenderComponent,
                0.06f,
                0.7f,
                0f));
                        xGhost.xRenderComponent.fVirtualHeight -= 5;
                    }

                // Unless BounceBack interrupts, the charge ends here after 120 frames and the
                // hitbox is dropped.
                if (this.iCounter >= 120)
                {
                    if (xChargeAP != null)
                    {
                        xChargeAP.UnregisterCurrent();
                        xChargeAP = null;
                    }
                    this.enCurrentAction = Action.Chillin;
                    // -60 adds 60 extra idle frames, or -10 when enraged.
                    this.iCounter = -60;

                    if (bEnraged)
                    {
                        iCounter = -10;
                    }

                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection == 1 ? 5 : 7));
                    // Position sync comes back on after the run.
                    this.xOwner.bSyncNetworkPosition = true; //just in case it got de-synced
                }
            }
            else if (this.enCurrentAction == Action.BoarCharge_Crash)
            {
                // Frames 8 to 28: the boss slides back along the reversed direction at 5 per
                // frame, easing to 0. Frame 18 moves 2.5.
                if (this.iCounter >= 8 && this.iCounter <= 28)
                {
                    this.xOwner.xTransform.v2Pos += v2RandMoveDir * 5 * (1 - ((this.iCounter - 8) / 20f));
                }

                // Lies stunned for 60 frames, or 40 when enraged.
                int iHowLongCrashDown = 60;
                if (bEnraged)
                    iHowLongCrashDown = 40;

                if (this.iCounter == iHowLongCrashDown)
                {
                    this.enCurrentAction = Action.Chillin;
                    this.iCounter = 0;
                    this.xOwner.bSyncNetworkPosition = true;

                    // A crash uses up one enraged action.
                    this.EnragedActionDone();
                }
            }
            else if (this.enCurrentAction == Action.BoarCharge_Recovery)
            {
                // Recovery lasts 140 frames, or 40 enraged, then idle with -40 or -10 extra.
                int iWowAtLeastItMoves = 140;
                if (bEnraged)
                {
                    iWowAtLeastItMoves = 40;
                }

                if (this.iCounter == iWowAtLeastItMoves)
                {
                    this.xOwner.bSyncNetworkPosition = true;
                    this.enCurrentAction = Action.Chillin;
                    this.iCounter = -40 + (bEnraged ? 30 : 0);

                    EnragedActionDone();
                }
            }


            // "Wait" lasts only while iCounter is negative.
            if (this.sSubAction == "Wait" && this.iCounter >= 0)
            {
                this.sSubAction = "";
            }
        }


        /// <summary>
        /// Counts down one enraged action. Reaching 0 ends the rage. Does nothing when not enraged.
        /// </summary>
        private void EnragedActionDone()
        {
            if (!bEnraged) return;

            iEnragedActions--;
            // From 1 left, this step reaches 0 and EndEnrage runs.
            if (iEnragedActions == 0)
                EndEnrage();
        }

        /// <summary>
        /// Turns off rage and its visuals and sound, and tells clients. iRageTimer was zeroed when
        /// the rage began, so the next rage needs another 400 idle or walking frames.
        /// </summary>
        private void EndEnrage()
        {
            bEnraged = false;
            bEnragedEffects = false;

            if (xGlowWatcher != null)
            {
                xGlowWatcher.bToBeDestroyed = true;
                xGlowWatcher = null;
            }

            if (cueRageLoop != null)
            {
                cueRageLoop.Stop();
                cueRageLoop = null;
            }

            // Clients run this too, through the EndRage instruction.
            SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.EndRage);
        }

        /// <summary>
        /// Starts the battle's opening roll directly in the rolling state, already past its first
        /// wall. When the roll stops on a suitable wall, OnMovementCollision chains it into the
        /// intro slam.
        /// </summary>
        public void SetupIntroRoll()
        {
            // Rolls toward +X and down-diagonal, about (0.819, 0.573).
            v2RandMoveDir = Utility.Normalize(new Vector2(1, 0.7f));

            enCurrentAction = Action.SnowBallRoll_Going;
            this.iCounter = 0;
            // Counts as past the first wall so the IntroRoll speed ramp applies instead of the
            // fast decay.
            bHasHitFirstWallInBounce = true;
            bGoIntoSuperSlamAfterThisRoll = true;
            // Assigned directly so the IntroRoll tag takes effect now.
            sSubAction = "IntroRoll";
            xOwner.xBaseStats.bUltimateGuard = true;
            cueRollLoop = CAS.SoundSystem.PlayCue("ZhamlaFrosty_RollLoop", xOwner.xTransform);
            // The loop is registered as pausable, as in a normal roll.
            CAS.SoundSystem.RegisterAsPausable(cueRollLoop);


            // Same ghost movement and contact hitbox as a normal roll.
            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);

            if (this.xSnowBallBounceAP != null)
                this.xSnowBallBounceAP.RegisterCurrent();

            // The server reserves 100 floor IDs for the later intro slam and sends them. A client
            // instead catches up to 10 frames of delay in OnClientUpdate.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                iFrozenFloorID = DynamicEnvironment.iIDPool;
                DynamicEnvironment.iIDPool += 100;
                SendClientInstruction((byte)ZhamlaActionHandler.InstructToClient.FrozenFloorID, iFrozenFloorID);
            }
            else
                iClientDelayToCover = Math.Min(10, CAS.ClientDelayInFrames);
        }
    }
}
