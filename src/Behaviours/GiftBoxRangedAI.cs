/*
 * Drives an enemy that wanders, chases the nearest target inside a leash radius and, once close,
 * plays a facing-based animation whose callback launches bouncing objects toward the locked
 * target. OnUpdate runs setup on the first tick and then, in order, an optional scripted spawn
 * jump, frame-gated stepping along v2RandMoveDir, a catch-mode approach, and periodic re-decisions
 * throttled by the iNextHardUpdate countdown. Hits and deaths spawn confetti locally and send
 * client instructions 0 and 2, which InstructionsFromServer replays through the same AddHitEffect
 * and Kill methods. On clients, OnClientUpdate only advances the spawn jump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;

namespace Behaviours
{
    public class GiftBoxRangedAI : EnemyBehaviour
    {
        /// <summary>
        /// Tick counter that serves as the time base of the spawn jump; while spawning, OnUpdate
        /// returns before its own increment, so it still advances once per tick.
        /// </summary>
        int iCounter;
        /// <summary>
        /// Ticks left until the next movement or attack decision; decremented every OnUpdate, and
        /// Kill sets it to 20000 so no further decision comes.
        /// </summary>
        int iNextHardUpdate;
        Item xItemLockedOnto;

        /// <summary>
        /// Leash radius for picking targets. MakeAgressive widens it to 1000, a hit raises it to at
        /// least 500, and first-tick setup sets it to 200 when base difficulty is above zero.
        /// </summary>
        public float fFurthestAllowedDistance = 180f;
        bool bInited;
        /// <summary>
        /// The attack check uses 1.6 times this value, so a target within 160 units starts an
        /// attack.
        /// </summary>
        float fAttackDistance = 100f;
        /// <summary>
        /// Per-tick step direction, scaled by movement speed; OnUpdate applies it only during
        /// animations 4–7, on rendered frames 3 to 7.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        bool bTotallyMad = false;
        int iAttackCooldown;
        /// <summary>
        /// Spawn jump phase: -1 means none or finished, 0 means the jump is running, 1 means the
        /// landing animation is playing.
        /// </summary>
        int iSpecialSpawnState = -1;
        /// <summary>
        /// Number of ticks the owner slides along its start direction before the jump begins.
        /// </summary>
        int iSpecialSpawnTimer;
        Vector2 v2SpecialSpawnMoveDir;
        byte bySpecialSpawnStartDir;
        StaticRenderComponent xShadowRC = null;
        /// <summary>
        /// Multiplier on the upward rise during the jump; spawn mode 1 sets it to 3.
        /// </summary>
        float fJumpPower = 1f;

        public GiftBoxRangedAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        public override void MakeAgressive()
        {
            // Widens the leash radius so that targets up to 1000 units away can be chosen at the
            // next decision.
            fFurthestAllowedDistance = 1000f;
        }

        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            // Locks onto the taunt source at once; each later decision also prefers xTauntSource
            // while it stays inside the leash radius.
            xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// Moves the owner only while animation ID 1 is current and its rendered frame is in the
        /// range 2 to 6, so motion lines up with those frames.
        /// </summary>
        public void Move(Vector2 v2MoveDir)
        {
            if (xOwner.xRenderComponent.GetCurrentAnimation().iID != 1)
                return;
            int iCurrentFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if (Utility.IsWithinRange(iCurrentFrame, 2, 6))
                xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
        }

        /// <summary>
        /// Sets the step direction and holds off the next decision for 56 ticks; OnUpdate steps
        /// along it only while a walking animation (4–7) plays.
        /// </summary>
        public void TryMove(Vector2 v2MoveDir)
        {
            iNextHardUpdate = 56;
            v2RandMoveDir = v2MoveDir;
        }

        public override void ToBeCaught()
        {
            // The emote's render transform is replaced with the owner's, so the effect follows the
            // owner and is drawn 20 units above it.
            IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation)
                );
            xEffect.xRenderComponent.xTransform = xOwner.xTransform;
            xEffect.xRenderComponent.v2OffsetRenderPos.Y = -20f;
        }

        public override void EndCatch() { }
        /// <summary>
        /// afValues[0] selects mode 0 or 1, and any other value leaves the normal spawn (state -1).
        /// For both modes the array needs six entries: start height, slide ticks, force X, force Y
        /// and animation direction.
        /// </summary>
        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            if (afValues[0] == 0f)
            {
                iSpecialSpawnState = 0;
                float renderStartHeight = afValues[1];
                float applyForceTimes = afValues[2];
                Vector2 v2ForceDir = new Vector2(
                    afValues[3],
                    afValues[4]);
                byte bySpawnAnimDir = (byte)afValues[5];

                // A negative render offset lifts the sprite above its shadow position; the jump in
                // SpecialSpawnUpdate brings it back down to 0.
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = -renderStartHeight;
                iSpecialSpawnTimer = (int)applyForceTimes;
                v2SpecialSpawnMoveDir = v2ForceDir;
                bySpecialSpawnStartDir = bySpawnAnimDir;
                xOwner.xRenderComponent.SwitchAnimation(bySpecialSpawnStartDir);
                // All colliders stay off until SpecialSpawnUpdate lands the owner and turns them
                // back on.
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            }
            else if (afValues[0] == 1f)
            {
                iSpecialSpawnState = 0;
                float renderStartHeight = afValues[1];
                float applyForceTimes = afValues[2];
                Vector2 v2ForceDir = new Vector2(
                    afValues[3],
                    afValues[4]);
                byte bySpawnAnimDir = (byte)afValues[5];

                xOwner.xRenderComponent.v2OffsetRenderPos.Y = -renderStartHeight;
                iSpecialSpawnTimer = (int)applyForceTimes;
                v2SpecialSpawnMoveDir = v2ForceDir;
                bySpecialSpawnStartDir = bySpawnAnimDir;
                xOwner.xRenderComponent.SwitchAnimation(bySpecialSpawnStartDir);
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                // Mode 1 triples the rise: the 29-unit climb of mode 0 becomes 87 units, and the
                // sprite also scales in over 20 ticks.
                fJumpPower = 3f;

                Program.game._EntityMaster_AddWatcher(
                    new ScaleInRenderComponent(xOwner.xRenderComponent, 20, 0f, 0, ScaleInRenderComponent.DimensionToScale.Both, 1f), false);
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Adds an impact effect only for unshielded hits while effects are on. The effect is
            // then bound to the transform of the stats' owner, so it follows that actor 10 units
            // above it.
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                    SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
            }
        }

        /// <summary>
        /// Sprays three confetti particles from 3 units above the owner's position. Hits call it
        /// locally, and clients call it again for server instruction 0.
        /// </summary>
        public void AddHitEffect()
        {
            if (!Program.game.bEffectsOn)
                return;
            Random rand = Program.game.randomInVisual;
            Vector2 v2RealPos = xOwner.xTransform.v2Pos + new Vector2(0f, -3f);
            for (int i = 0; i < 3; i++)
            {
                // Picks a random direction inside the unit square; the zero check keeps Normalize
                // from being given a zero vector.
                Vector2 v2Dir = new Vector2(-1f + (float)rand.NextDouble() * 2f, -1f + (float)rand.NextDouble() * 2f);
                if (v2Dir == Vector2.Zero)
                {
                    v2Dir = new Vector2(1f, 0f);
                }
                v2Dir.Normalize();

                SortedAnimated.SortedAnimatedEffects enType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Red;
                // Next(5) gives 0–3 for blue, green, pink or yellow, and 4 keeps red, so each
                // color has a one-in-five chance.
                int iRandType = CAS.RandomInVisual.Next(5);
                if (iRandType == 0)
                    enType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Blue;
                if (iRandType == 1)
                    enType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Green;
                if (iRandType == 2)
                    enType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Pink;
                if (iRandType == 3)
                    enType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Yellow;

                // One random value drives two things: the lifetime is 35 + 25·frand, which
                // truncates to 35–59, and the animation speed is 0.7–1.3×. The launch speed is a
                // separate draw in the range 0.5–2.5.
                float frand = (float)rand.NextDouble();
                SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                                       new _Effect_MovingAnimated(v2RealPos, enType,
                                                                  v2Dir * (0.5f + (float)Program.game.randomInVisual.NextDouble() * 2f),
                                                                  35 + (int)(25f * frand), 25, 0.9f));
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                (xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + frand * 0.6f;
                xEffect.xRenderComponent.v2OffsetRenderPos.Y = -5f;
            }
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Network clients skip this block; they receive the death through instruction 2
            // instead.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The lid flies away from the killer. The damage modifier scales the direction and
                // is capped at 1.5, so a modifier of 3 still yields a 1.5-length vector.
                Vector2 v2FlyDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float modifier = xKillingAP.xStats.fDamageModifier; 
                if (modifier > 1.5f)
                    modifier = 1.5f;
                v2FlyDir *= modifier;
                Kill(v2FlyDir);
                // Sends the same direction to clients, so their Kill call throws the lid the same
                // way.
                SendClientInstruction(2, new float[] { v2FlyDir.X, v2FlyDir.Y });

                // Death bursts spawn 3 objects at difficulty 1 or higher and 8 more for elites, so
                // an elite at difficulty 1 or higher spawns 11.
                int iProjCount = 0;
                if (CAS.DifficultySetting >= 1)
                    iProjCount += 3;
                if (bIsElite)
                    iProjCount += 8;

                for (int i = 0; i < iProjCount; i++)
                {
                    // A (0,-2) vector is rotated by a random full-circle angle and scaled by
                    // 0.5–1.5, giving a length of 1 to 3.
                    Vector2 v2FlyDirection = new Vector2(0f, -2f);
                    float fFlyAngle = MathHelper.TwoPi * (float)CAS.RandomInLogic.NextDouble();

                    v2FlyDirection = Utility.RotateDirectionVector(v2FlyDirection, fFlyAngle);
                    v2FlyDirection *= 0.5f + 1f * (float)CAS.RandomInLogic.NextDouble();

                    // The bounce value is 180 at difficulty 3 or above and 110 below it.
                    int iFlySpeed = 180;
                    if (CAS.DifficultySetting < 3)
                        iFlySpeed = 110;

                    Bomb xBomb = (Bomb)Program.game._EntityMaster_AddDynamicEnvironment(
                        (DynamicEnvironmentCodex.ObjectTypes)58
                        , xOwner.xTransform.v2Pos
                        , xOwner.xRenderComponent.fVirtualHeight
                        , xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                    xBomb.SetInfo_Bounce(v2FlyDirection, iFlySpeed);
                }
            }
        }

        /// <summary>
        /// Death presentation shared by the server path and the client instruction 2 path. It
        /// removes the shadow, plays the death cue, spawns 20 faster confetti particles (speed
        /// 0.5–5.5), makes the owner non-combat and ghosted, and flags it for destruction.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (xShadowRC != null)
            {
                xShadowRC.Unregister();
            }
            Program.GetTheGame().xSoundSystem.PlayCue("Present_Death", xOwner);
            xOwner.ComboEnd(20);

            Random rand = CAS.RandomInVisual;
            for (int i = 0; i < 20; i++)
            {
                Vector2 v2Dir = new Vector2(-1f + (float)rand.NextDouble() * 2f, -1f + (float)rand.NextDouble() * 2f);
                if (v2Dir == Vector2.Zero)
                {
                    v2Dir = new Vector2(1f, 0f);
                }
                v2Dir.Normalize();


                SortedAnimated.SortedAnimatedEffects enType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Red;
                int iRandType = CAS.RandomInVisual.Next(5);
                if (iRandType == 0)
                    enType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Blue;
                if (iRandType == 1)
                    enType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Green;
                if (iRandType == 2)
                    enType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Pink;
                if (iRandType == 3)
                    enType = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Yellow;

                float frand = (float)rand.NextDouble();
                SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                                       new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, enType,
                                                                  v2Dir * (0.5f + (float)Program.game.randomInVisual.NextDouble() * 5f),
                                                                  35 + (int)(25f * frand), 25, 0.9f));
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                (xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + frand * 0.6f;
                xEffect.xRenderComponent.v2OffsetRenderPos.Y = -10f;
            }

            // Pushes the next decision far out, turns off combat hits, lets movement pass through
            // as a ghost and cancels any attack in progress.
            this.iNextHardUpdate = 20000;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement,
                CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();
            // From here on, the owner's animation and position no longer sync over the network.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            // The death animation effect uses the owner's facing, and the lid effect is launched
            // at half of v2FlyDir.
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, 
                SortedAnimated.SortedAnimatedEffects.GiftBoxRangedDeath)).xRenderComponent.AsAnimated().
                SwitchAnimation(xOwner.byAnimationDirection);

            Program.game._EffectMaster_AddEffect(
new _Effect_MovingAnimated(xOwner.xTransform.v2Pos,
                SortedAnimated.SortedAnimatedEffects.GiftBoxRangedDeath_Lid
                , v2FlyDir/2f, 300, 0, 0.99f));
            xOwner.bToBeDestroyed = true;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 replays hit confetti, and instruction 2 replays Kill with the fly
            // direction from afParams[0] and afParams[1]; other IDs do nothing.
            if (byInstructionID == 0)
            {
                AddHitEffect();
            }
            else if (byInstructionID == 2)
            {
                Kill(new Vector2(afParams[0], afParams[1]));
                bRunClientUpdate = true;
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Math.Max raises the leash to at least 500 without lowering a larger value such as
            // the 1000 set by MakeAgressive.
            fFurthestAllowedDistance = Math.Max(fFurthestAllowedDistance, 500f);
            AddHitEffect();

            // Only the server relays the hit, because every side has already played its own local
            // effect.
            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(0);
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Only callback events whose first alterable value is 0 fire projectiles. Clients
            // return so that objects are spawned only on the non-client side, and nothing fires
            // without a locked target.
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }
                if (xPlayerLockedOnto == null)
                    return;

                {
                    // The count starts at 1, gains 1 with more than two players, 2 at difficulty 1
                    // or higher and 3 for elites, so the maximum is 7.
                    int iProjCount = 1;
                    if (CAS.NumberOfPlayers > 2)
                        iProjCount++;
                    if (CAS.DifficultySetting >= 1)
                        iProjCount += 2;
                    if (bIsElite)
                        iProjCount += 3;

                    for (int i = 0; i < iProjCount; i++)
                    {
                        // Aims at the target with length 3. If that aim maps to a different facing
                        // than the current animation, the owner's facing direction is used
                        // instead, so shots leave the side the sprite faces.
                        Vector2 v2FlyDirection = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos) * 3;
                        if (Utility.ConvertV2DirectionToClosestAnimationDirection(v2FlyDirection) != xOwner.byAnimationDirection)
                            v2FlyDirection = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 3;

                        // The aim is rotated by a random angle in the range -0.25 to 0.25 and
                        // scaled by 0.5–1.5, which gives a length of 1.5 to 4.5.
                        float fAngleModifier = -0.25f + 0.5f * (float)CAS.RandomInLogic.NextDouble();
                        v2FlyDirection = Utility.RotateDirectionVector(v2FlyDirection, fAngleModifier);
                        v2FlyDirection *= 0.5f + 1f * (float)CAS.RandomInLogic.NextDouble();

                        int iFlySpeed = 180;
                        if (CAS.DifficultySetting < 3)
                            iFlySpeed = 110;

                        Bomb xBomb = (Bomb)Program.game._EntityMaster_AddDynamicEnvironment(
                            (DynamicEnvironmentCodex.ObjectTypes)58
                            , xOwner.xTransform.v2Pos
                            , xOwner.xRenderComponent.fVirtualHeight
                            , xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                        xBomb.SetInfo_Bounce(v2FlyDirection, iFlySpeed);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the spawn jump in three stages. First the owner slides along its start direction
        /// until iCounter reaches iSpecialSpawnTimer. On that tick the jump animation starts and
        /// the shadow is created. Afterwards the owner drifts along the force direction while its
        /// sprite rises and then falls back to 0, where landing turns colliders back on.
        /// </summary>
        void SpecialSpawnUpdate()
        {
            if (iSpecialSpawnState == 0)
            {
                if (iCounter < iSpecialSpawnTimer)
                {
                    Vector2 v2SpawnMoveDir = Utility.AnimationDirectionToVector2(bySpecialSpawnStartDir);
                    xOwner.xTransform.v2Pos += v2SpawnMoveDir;
                }
                else if (iCounter == iSpecialSpawnTimer)
                {
                    if (xOwner.byAnimationDirection == 1)
                    {
                        // Facing direction 1 uses jump animation 100, and every other direction
                        // uses 101.
                        xOwner.xRenderComponent.SwitchAnimation(100);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(101);
                    }

                    // The null check creates the shadow only once; it fades in over 20 ticks.
                    if (xShadowRC == null)
                    {
                        xShadowRC = new StaticRenderComponent(
                            CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>
                            ("Sprites/Monster/Winterland/Present Melee/Jump/Shadow"), xOwner.xTransform);
                        xShadowRC.v2Offset = new Vector2(12f, 27f);
                        Program.game.xRenderMaster.RegisterShadowLayer(xShadowRC, 60);

                        Program.game._EntityMaster_AddWatcher(
                            new FadeInRenderComponent(xShadowRC, 20, 1f, 0f), true);
                    }
                }
                else
                {
                    // Drift speed falls as 1 − t/300 with a floor of 0.1. For example, t = 150
                    // gives 0.5, and any t from 270 on gives 0.1.
                    int ibitCounter = iCounter - iSpecialSpawnTimer;
                    float speedModifier = 1f - ibitCounter / 300f;
                    if (speedModifier < 0.1f)
                        speedModifier = 0.1f;

                    xOwner.xTransform.v2Pos += v2SpecialSpawnMoveDir * speedModifier;

                    // For t = 1..29 the sprite rises 2·(30−t)/30 per tick, a total of 29 units
                    // times fJumpPower.
                    if (ibitCounter < 30)
                    {
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 2f * ((30f - ibitCounter) / 30f) * fJumpPower;
                    }
                    else
                    {
                        // After that the sprite falls (t−30)/8 units per tick, faster each tick,
                        // until the offset reaches 0.
                        ibitCounter -= 30;
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y += 1f * (ibitCounter / 8f);



                        // Landing clamps the offset to 0, plays landing animation 104 or 105 by
                        // facing, moves to state 1 and restores all colliders.
                        if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
                        {
                            xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0f;
                            if (xOwner.byAnimationDirection == 1)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(104);
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(105);
                            }
                            iSpecialSpawnState = 1;
                            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                        }
                    }
                }

                // The shadow shrinks with height: it is 0.9 on the ground, 0.45 at 100 units up,
                // and 0 at 200 units or higher.
                if (xShadowRC != null)
                {
                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y <= -200f)
                    {
                        xShadowRC.fScale = 0f;
                    }
                    else
                    {
                        xShadowRC.fScale = ((200f + xOwner.xRenderComponent.v2OffsetRenderPos.Y) / (200f)) * 0.9f;
                    }
                }

                // Only state 0 increments the counter, so in state 1 the drift speed modifier
                // stays at its landing value.
                iCounter++;
            }
            else if (iSpecialSpawnState == 1)
            {
                // During the landing animation's first frame the owner keeps drifting.
                if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame < 1)
                {
                    int ibitCounter = iCounter - iSpecialSpawnTimer;
                    float speedModifier = 1f - ibitCounter / 300f;
                    if (speedModifier < 0.1f)
                        speedModifier = 0.1f;

                    xOwner.xTransform.v2Pos += v2SpecialSpawnMoveDir * speedModifier;
                }

                // The jump ends once the active animation ID drops below 5, which frees the shadow
                // and hands control back to OnUpdate.
                if (xOwner.xRenderComponent.iActiveAnimation < 5)
                {
                    iSpecialSpawnState = -1;
                    if (xShadowRC != null)
                    {
                        xShadowRC.Unregister();
                        xShadowRC = null;
                    }
                }
            }

            // Keeps v2ServerPos equal to the locally driven position.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public override void OnClientUpdate()
        {
            // On clients only the spawn jump runs locally; all other behaviour comes from the
            // server.
            if (iSpecialSpawnState >= 0)
            {
                SpecialSpawnUpdate();
            }
        }

        public override void OnUpdate()
        {
            if (!bActive)
                return;
            // The first active tick picks a random facing animation 0–3, unless a spawn jump has
            // already chosen one, and turns aggro on.
            if (!bInited)
            {
                if (iSpecialSpawnState == -1)
                {
                    xOwner.xRenderComponent.SwitchAnimation((byte)(Program.GetTheGame().randomInLogic.Next(4)),
                        Animation.CancelOptions.UseAnimationDefault);
                }

                bAggro = true;
                bInited = true;
                if (GameSessionData.iBaseDifficulty > 0)
                {
                    fFurthestAllowedDistance = 200f;
                }
            }

            // While the spawn jump runs, it replaces the rest of the tick.
            if (iSpecialSpawnState >= 0)
            {
                SpecialSpawnUpdate();
                return;
            }

            // Walking animations 4–7 move the owner only on frames 3 to 7.
            if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7)
                && v2RandMoveDir != Vector2.Zero)
            {
                if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 3
                    && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 7)
                {
                    xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
                }
            }

            iCounter++;
            iNextHardUpdate--;

            // Catch mode replaces the normal AI entirely and returns early in every phase.
            if (xCatchMode != null)
            {
                if (xCatchMode.enPhase == CatchMode.Phase.WaitingForBaitedEnemy)
                {
                    float fDistance = 50000f;

                    WorldActor xDeterminedTarget = xCatchMode.xView.xEntity;
                    Vector2 v2DesiredPos;
                    // Aims for a spot 30 units beside the target, on the side where the owner is.
                    if (xDeterminedTarget.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                        v2DesiredPos = xDeterminedTarget.xTransform.v2Pos - new Vector2(30f, 0f);
                    else
                        v2DesiredPos = xDeterminedTarget.xTransform.v2Pos + new Vector2(30f, 0f);

                    fDistance = Vector2.Distance(v2DesiredPos, xOwner.xTransform.v2Pos);
                    if (xDeterminedTarget != null && iNextHardUpdate <= 0)
                    {
                        // Within 5 units the minigame starts. The owner turns to animation 1 if
                        // the target is at or right of it, otherwise to animation 3, and stops
                        // moving.
                        if (fDistance < 5f)
                        {
                            xCatchMode.EnterMiniGame();
                            if (xDeterminedTarget.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                                xOwner.xRenderComponent.SwitchAnimation(1);
                            else
                                xOwner.xRenderComponent.SwitchAnimation(3);
                            v2RandMoveDir = Vector2.Zero;
                        }
                        else
                        {
                            iNextHardUpdate = 44;
                            v2RandMoveDir = Utility.Normalize(v2DesiredPos - xOwner.xTransform.v2Pos);
                            // The step shrinks linearly inside 36 units so the owner does not
                            // overshoot; for example, 18 units away gives half a step.
                            if (fDistance < 36f)
                                v2RandMoveDir *= fDistance / 36f;
                            byte byNewDirection = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4);
                            if (byNewDirection != xOwner.xRenderComponent.iActiveAnimation)
                            {
                                // When only the walking direction changes, the elapsed ticks carry
                                // over so the walk cycle continues. Coming from a non-walking
                                // animation (below 4), the new walk starts fresh.
                                float fSave = xOwner.xRenderComponent.fPassedTicks;
                                if (xOwner.xRenderComponent.iActiveAnimation < 4)
                                    fSave = 0f;
                                xOwner.xRenderComponent.SwitchAnimation(byNewDirection,
                                    Animation.CancelOptions.UseAnimationDefault);
                                xOwner.xRenderComponent.fPassedTicks = fSave;
                            }
                        }
                    }
                }
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                return;
            }

            // Decisions happen only when the current animation can be cancelled by movement and
            // the countdown has run out. The default wait before the next decision is 10 ticks.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0)
            {
                iNextHardUpdate = 10;
                Game1 xNativeGame = Program.GetTheGame();

                Random rand = Program.GetTheGame().randomInLogic;
                Rectangle recLevel = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                float fDistance = 50000f;
                WorldActor xChosenTarget = null;

                // Chooses the nearest target that is strictly closer than the leash radius.
                if (bAggro)
                {
                    List<WorldActor> xTargets = xNativeGame._Enemy_GetTargetList(this, true);
                    float fCheckDistance;
                    foreach (WorldActor xTarget in xTargets)
                    {
                        fCheckDistance = Vector2.Distance(xTarget.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                        if (fCheckDistance < fFurthestAllowedDistance && fCheckDistance < fDistance)
                        {
                            xChosenTarget = xTarget;
                            fDistance = fCheckDistance;
                        }
                    }
                }

                // A taunt source inside the leash radius overrides the nearest target.
                if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fFurthestAllowedDistance)
                {
                    xChosenTarget = xTauntSource;
                }

                // Clearing the lock makes OnAnimationCallback fire nothing.
                if (xChosenTarget == null)
                    xPlayerLockedOnto = null;

                if (xChosenTarget != null)
                {
                    xPlayerLockedOnto = xChosenTarget;

                    bool bMoving = false;
                    float fDistToPlayer = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                    // In attack range, the owner plays animation 8 + direction (8–11), stops and
                    // waits 120 ticks before the next decision.
                    if (fDistToPlayer <= fAttackDistance * 1.6f)
                        {
                            byte byDirToPlayer = Utility.ConvertV2DirectionToClosestAnimationDirection(
                                xChosenTarget.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                            bMoving = true;

                            if (byDirToPlayer == 0)
                                xOwner.xRenderComponent.SwitchAnimation(8);
                            else if (byDirToPlayer == 1)
                                xOwner.xRenderComponent.SwitchAnimation(9);
                            else if (byDirToPlayer == 2)
                                xOwner.xRenderComponent.SwitchAnimation(10);
                            else if (byDirToPlayer == 3)
                                xOwner.xRenderComponent.SwitchAnimation(11);

                            v2RandMoveDir = Vector2.Zero;
                            iNextHardUpdate = 120;
                        }

                    // Out of range, the owner walks toward the target with animation direction + 4
                    // and rechecks after 44 ticks.
                    if (!bMoving)
                    {
                        iNextHardUpdate = 44;
                        v2RandMoveDir = Utility.Normalize(
                            xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                        byte byNewDirection = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4);
                        xOwner.xRenderComponent.SwitchAnimation(byNewDirection,
                            Animation.CancelOptions.UseAnimationDefault);
                    }
                }
                else
                {
                    // Outside the level bounds, the owner walks toward the level center for 70–109
                    // ticks.
                    if (!recLevel.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y))
                    {
                        iNextHardUpdate = 70 + rand.Next(40);
                        v2RandMoveDir = Utility.Normalize(new Vector2(recLevel.Center.X, recLevel.Center.Y) - xOwner.xTransform.v2Pos);
                        byte byNewDirection = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4);
                        xOwner.xRenderComponent.SwitchAnimation(byNewDirection,
                            Animation.CancelOptions.UseAnimationDefault);
                    }
                    else if (rand.Next(10) == 1)
                    {
                        iNextHardUpdate = 132;
                        v2RandMoveDir = Utility.Normalize(new Vector2(-1f + (float)rand.NextDouble() * 2f, -1f + (float)rand.NextDouble() * 2f));
                        byte byNewDirection = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4);
                        xOwner.xRenderComponent.SwitchAnimation(byNewDirection,
                            Animation.CancelOptions.UseAnimationDefault);
                    }
                    else if (rand.Next(20) != 1)
                    {
                        iNextHardUpdate = 10;
                        v2RandMoveDir = Vector2.Zero;
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection,
                            Animation.CancelOptions.UseAnimationDefault);
                    }
                }
            }
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}
