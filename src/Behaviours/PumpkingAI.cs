/*
 * Drives a boss enemy that chases the nearest target, attacks in melee range, leaps toward far-off
 * targets, summons crow swarms as its health falls past marks set by difficulty, and calls in
 * Pumpkin minions. OnUpdate runs a tick-based state machine keyed on iMeriGoRound. It decides
 * again only when the iNextHardUpdate countdown runs out and the current animation is
 * move-cancellable, and it walks through Move in between. Animation callbacks carry the timed
 * work, with the first alterable value picking the action. Swarms, jump launches and minion
 * queueing happen only outside the client role, and jumps reach clients through
 * InstructionsFromServer instruction 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
namespace Behaviours
{
    public class PumpkingAI : EnemyBehaviour
    {
        /// <summary>
        /// Ticks since this behaviour started updating; drives the jump cooldown and the
        /// suck-particle rate.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Countdown of ticks until the state machine decides again; a value of zero or less means
        /// decide on the next eligible tick.
        /// </summary>
        private int iNextHardUpdate;
        /// <summary>
        /// State of the state machine: 0 looks for a target, 1 chases or attacks, 2 waits after an
        /// attack, and 100 cycles through idle animations.
        /// </summary>
        private int iMeriGoRound;

        /// <summary>
        /// Step counter inside states 2 and 100.
        /// </summary>
        private int iSubMeri;
        public float fAggroDistance = 400f;
        /// <summary>
        /// Manhattan distance that counts as melee range, and also how far past the target the
        /// approach point is placed.
        /// </summary>
        private float fAttackDistance = 40f;
        private Item xItemLockedOnto;
        private bool bInited;
        public int iMoveLol;
        private bool bTotallyMad;

        public int iMaxAggroJumps = 5;
        public int iCurrentAggroJumps;

        private StaticRenderComponent xShadowRC;
        /// <summary>
        /// Distance moved per tick during a jump, chosen so that iJumpTime ticks cover the whole
        /// jump.
        /// </summary>
        private float fJumpSpeed;
        /// <summary>
        /// A non-zero value means a jump is in progress; both update paths clear it on landing.
        /// </summary>
        public Vector2 v2SuperJumpDirection = Vector2.Zero;
        private int iJumpAirCounter;
        /// <summary>
        /// Value of iCounter when the last jump launched; a new jump needs 300 more ticks.
        /// </summary>
        private int iCounterAtLastJump;
        /// <summary>
        /// Vertical render velocity for the jump arc; callback 3 starts it at -4 so the sprite
        /// rises first.
        /// </summary>
        private float fJumpYVelocity;
        private int iJumpTime = 60;
        /// <summary>
        /// Transform of the target chosen when the jump wind-up starts; callback 4 reads its
        /// position at launch.
        /// </summary>
        private TransformComponent xTransformToJumpTo;
        private int iCounterAtLastScream;

        private List<_EnemySpells_CrowSwarm> lxActiveSwarms = new List<_EnemySpells_CrowSwarm>();
        /// <summary>
        /// Number of swarms summoned so far; it is also the index of the first health mark not yet
        /// used.
        /// </summary>
        private int iBirdFlocks;

        private List<Enemy> lxJumpkinMinions = new List<Enemy>();
        private bool bSpawnSuckEffect;

        private int iPumpkinsSpawnedThisCycle;
        /// <summary>
        /// Starts at 180, so the first possible minion spawn comes at least 180 ticks in.
        /// </summary>
        private int iSpawnCooldown = 180;

        private Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Starts the per-cycle spawn count at 10, which is above the limit of 3 + 2 × players for
        /// up to three players. For them, no minion spawns until a health mark resets the count to
        /// 0.
        /// </summary>
        public PumpkingAI(Enemy xEnemy)
        {
            base.xOwner = xEnemy;
            iPumpkinsSpawnedThisCycle = 10;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000f;
        }
        /// <summary>
        /// Dropping to state 0 makes the next decision pick a new target instead of chasing an
        /// actor no longer in play.
        /// </summary>
        public override void PlayerRemovedFromPlay(WorldActor xActor)
        {
            if (xPlayerLockedOnto == xActor)
                iMeriGoRound = 0;
            base.PlayerRemovedFromPlay(xActor);
        }
        /// <summary>
        /// Moves the owner only during animations 4 to 7, the walk animations chosen in state 1,
        /// and only on rendered frames 3 to 7, as judged by Utility.IsWithinRange. This ties the
        /// step to the stride frames instead of sliding every tick. Speed comes from the owner's
        /// fMovementSpeed.
        /// </summary>
        public void Move(Vector2 v2MoveDir)
        {
            if (Utility.IsWithinRange(xOwner.xRenderComponent.GetCurrentAnimation().iID, 4, 7) == false)
                return;
            int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if (Utility.IsWithinRange(iFrame, 3, 7) == true)
            {
                xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
            }
        }
        /// <summary>
        /// Places a hit spark at the impact point unless the hit was shielded. It binds the spark
        /// to the hit target's transform so it follows that target, lifted by the boss's virtual
        /// height.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xAtColData.bShielded == false && Program.GetTheGame().bEffectsOn == true)
            {
                IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        /// <summary>
        /// Sprays six slime particles from just above the owner. Each has a random normalized
        /// direction, a speed between 0.5 and 2.5, a value of 35 to 60 from the same random time,
        /// and an animation speed of 0.7 to 1.3. A zero direction is replaced by +X so that
        /// Normalize never sees a zero vector.
        /// </summary>
        public void AddHitEffect()
        {
            if (!Program.GetTheGame().bEffectsOn)
                return;
            Random random = Program.GetTheGame().randomInVisual;
            Vector2 v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, -3);
            for (int i = 0; i < 6; i++)
            {
                Vector2 v2Direction = new Vector2(-1f + (float)random.NextDouble() * 2f, -1f + (float)random.NextDouble() * 2f);
                if (v2Direction == Vector2.Zero)
                    v2Direction = new Vector2(1, 0);
                v2Direction.Normalize();

                float time = (float)random.NextDouble();

                var effect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, v2Direction * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * time),25)) as SortedAnimated;
                effect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                (effect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + time * 0.6f;
            }
        }

        /// <summary>
        /// Spawns one Pumpkin minion at a random free spot and records it so OnDestruction can kill
        /// it. In RogueLike the spot is anywhere in the current room but at least 140 units from
        /// the boss. Otherwise it lies in a 60×60 box centered on the boss. The loop retries until
        /// the spot does not collide with static geometry on the boss's collider layer.
        /// </summary>
        public override void Recall()
        {
            Vector2 v2TargetPos;
            Rectangle recBox;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike) // recall inside the room
            {
                recBox = CAS.CurrentRoom.recBounds;
            }
            else // recall to nearby
            {
                recBox = new Rectangle((int)xOwner.xTransform.v2Pos.X - 30, (int)xOwner.xTransform.v2Pos.Y - 30, 60, 60);
            }
            do
            {
                v2TargetPos = Utility.RandomizePositionInsideRectangle(recBox, CAS.RandomInLogic);
            }
            while (Program.game._CollisionMaster_CheckVsStatic(v2TargetPos, 2, xOwner.xCollisionComponent.ibitCurrentColliderLayer) || (CAS.GameMode == StateMaster.GameModes.RogueLike && Vector2.Distance(v2TargetPos, xOwner.xTransform.v2Pos) < 140));

            var xJColdkin = Program.game._EntityMaster_AddEnemy_NoLoot(EnemyCodex.EnemyTypes.Pumpkin, v2TargetPos, xOwner.xCollisionComponent.ibitCurrentColliderLayer, xOwner.xRenderComponent.fVirtualHeight, 
                false, Enemy.SpawnEffectType.Burrow, 1);
            lxJumpkinMinions.Add(xJColdkin);
        }


        /// <summary>
        /// Instruction 0 plays the hit effect. Instruction 1 replays a jump launched on the server
        /// by callback 4, taking direction X, direction Y and speed in that order. It sets up the
        /// same air counter, collision shutdown and airborne animation so OnClientUpdate can move
        /// the boss.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                AddHitEffect();
            else if (byInstructionID == 1)
            {
                v2SuperJumpDirection = new Vector2(afParams[0], afParams[1]);
                fJumpSpeed = afParams[2];
                iJumpAirCounter = iJumpTime;

                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2SuperJumpDirection);
                xOwner.xRenderComponent.SwitchAnimation((ushort)(byDir + 32));
            }

        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Being hit raises the aggro range to at least 600, so a boss attacked from beyond 400
            // can still take up the chase; RogueLike's 1000 is left as it is.
            fAggroDistance = Math.Max(fAggroDistance, 600f);
            var role = Program.GetTheGame().xNetworkInfo.enCurrentRole;
        }

        /// <summary>
        /// The first alterable value of the animation event picks the action: 0 ends the current
        /// wait, 2 spawns a crow swarm, 3 shows the jump shadow, 4 launches the jump and 5 removes
        /// the shadow. Values 1 and 2 also clear bSpawnSuckEffect on every role, before the client
        /// check.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                iNextHardUpdate = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                this.bSpawnSuckEffect = false;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                this.bSpawnSuckEffect = false;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                // The swarm gets a random start rotation, a seed from 0 to 999 and a startup of
                // 50. It is centered on the fixed point (320, 180) rather than on the boss. The
                // same values are also copied onto the instance after it is created.
                float fStartRotation = 6.28318548f * (float)CAS.RandomInLogic.NextDouble();
                Vector2 v2Owner = new Vector2(320f, 180f);
                int iSeed = CAS.RandomInLogic.Next(1000);
                int iStartup = 50;
                var xCrows = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_CrowSwarm, xOwner, xOwner.xTransform.v2Pos + new Vector2(0f, -15f), true, new float[]
                {
                    v2Owner.X,
                    v2Owner.Y,
                    fStartRotation,
                    iSeed,
                    iStartup
                }) as _EnemySpells_CrowSwarm;

                Program.game.xSoundSystem.PlayCue("Pumpking_SummonBats", xCrows, true, false);
                xCrows.iSeed = iSeed;
                xCrows.iStartup = iStartup;
                xCrows.fStartRotation = fStartRotation;
                xCrows.SetOwner(v2Owner);
                this.lxActiveSwarms.Add(xCrows);
                // Raising iBirdFlocks moves the health check in state 1 to the next mark, so each
                // mark triggers one swarm.
                this.iBirdFlocks++;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)//SHADOW WHEE WHOO
            {
                // Any earlier shadow is unregistered first so that only one shadow layer is ever
                // registered.
                if (xShadowRC != null)
                {
                    xShadowRC.Unregister();
                    xShadowRC = null;
                }

                // Even animation directions use the Down shadow and odd ones use the Right shadow;
                // direction 3 mirrors the Right shadow horizontally.
                if (xOwner.byAnimationDirection % 2 == 0)
                    xShadowRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Halloween Forest/PumpKing/Jump/Shadow/Down"), xOwner.xTransform);
                else
                {
                    xShadowRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Halloween Forest/PumpKing/Jump/Shadow/Right"), xOwner.xTransform);
                    if (xOwner.byAnimationDirection == 3)
                        xShadowRC.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                }

                Program.game.xRenderMaster.RegisterShadowLayer(xShadowRC, 60);
                fJumpYVelocity = -4;

                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 32));
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)//PROPER JUMP TIME
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;
                // The landing point is the target's position plus a random offset of 5 units.
                // Speed is the distance divided by iJumpTime. For example, a target 300 units away
                // gives 5 units a tick, and 60 ticks of movement land the boss on it.
                Vector2 tempTarget = xTransformToJumpTo.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 5;
                v2SuperJumpDirection = Vector2.Normalize(tempTarget - xOwner.xTransform.v2Pos);

                fJumpSpeed = (Vector2.Distance(tempTarget, xOwner.xTransform.v2Pos)) / iJumpTime;

                iCounterAtLastJump = iCounter;

                iJumpAirCounter = iJumpTime;

                // Colliders stay off while airborne so the boss can pass over walls and actors;
                // they come back on landing.
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2SuperJumpDirection);
                xOwner.xRenderComponent.SwitchAnimation((ushort)(byDir + 32));

                this.SendClientInstruction(1, v2SuperJumpDirection.X, v2SuperJumpDirection.Y, fJumpSpeed);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5) // GET RID OF SHADOW WHEEE!!!
            {
                if (xShadowRC != null)
                {
                    xShadowRC.Unregister();
                    xShadowRC = null;
                }
            }
        }
        /// <summary>
        /// Every role tells its swarms to die. Only the non-client side damages each recorded
        /// minion for 999 through a new AttackPhase owned by the boss.
        /// </summary>
        public override void OnDestruction(AttackPhase xKillingAP)
        {
            foreach (var xCrow in lxActiveSwarms)
                xCrow.SetToDie();

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            foreach (var Jkin in lxJumpkinMinions)
                Program.game._Enemy_TakeDamage(Jkin, 999, 0, new AttackPhase(xOwner));
        }

        /// <summary>
        /// Mirrors the jump step in OnUpdate for clients, driven by state set in
        /// InstructionsFromServer or callback 3.
        /// </summary>
        public override void OnClientUpdate()
        {
            // The air counter starts at 60, and the boss moves while it is above zero, so there
            // are exactly 60 steps. It switches to the landing animation (direction + 28) at 8
            // ticks left. At 0 it resets the render offset, re-enables colliders and plays
            // direction + 36.
            if (v2SuperJumpDirection != Vector2.Zero)
            {
                if (iJumpAirCounter > 0)
                    xOwner.xTransform.v2Pos += v2SuperJumpDirection * fJumpSpeed;
                if (iJumpAirCounter == 8)
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 28));


                iJumpAirCounter--;
                if (xShadowRC != null)
                {
                    // The arc adds 0.14 per tick. Between -1 and 0.1 it takes 0.06 back, giving a
                    // hang near the top, and from 0.2 up it adds 0.15 more, giving a faster fall.
                    // For example, -4 reaches -1 after about 22 ticks, then rises only 0.08 a
                    // tick. The offset is clamped at 0 so the sprite never sinks below the ground.
                    fJumpYVelocity += 0.14f;
                    if (fJumpYVelocity > -1f && fJumpYVelocity < 0.1f)
                        fJumpYVelocity -= 0.06f;
                    else if (fJumpYVelocity >= 0.2f)
                        fJumpYVelocity += 0.15f;
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y += fJumpYVelocity;
                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0)
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                }
                else
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;


                if (iJumpAirCounter == 0)
                {
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    v2SuperJumpDirection = Vector2.Zero;
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 36));
                }
            }
        }

        public override void OnUpdate()
        {
            // The first update resets the state machine to looking for a target and starts
            // animation 2 unless it is already playing.
            if (bInited == false)
            {
                bInited = true;
                iMeriGoRound = 0;
                iSubMeri = 0;

                xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
            }
            iCounter++;
            iNextHardUpdate--;
            iMoveLol++;
            iSpawnCooldown--;
            // A minion is queued when the cycle's spawn count is below 3 + 2 × players, the
            // cooldown has gone negative, and fewer than 4 + 2 × players enemies exist. With two
            // players that allows 7 spawns per cycle while under 8 enemies. The 30-tick cooldown
            // resets on every role, but only the non-client side queues the owner in lxToRecall
            // and counts the spawn.
            if (iPumpkinsSpawnedThisCycle < (3 + CAS.NumberOfPlayers * 2) && iSpawnCooldown < 0)
            {
                if (Program.game.dixEnemyList.Count < (4 + CAS.NumberOfPlayers * 2))
                {
                    iSpawnCooldown = 30;
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Program.game.xEntityMaster.lxToRecall.Add(xOwner);
                        iPumpkinsSpawnedThisCycle++;
                    }
                }
            }

            
            if (bSpawnSuckEffect == true)
            {
                int iSpawnIsReverseOSkip = 5;


                // The particle interval shrinks as iCounter grows: 6 - iCounter / 8, floored at 1.
                // At iCounter 16 a particle appears every 4 ticks, and from 40 on every tick. Each
                // particle starts 20 to 40 units away and moves inward at distance / 24 per tick,
                // so it reaches the boss in about 24 ticks.
                iSpawnIsReverseOSkip = 6 - iCounter / 8;
                if (iSpawnIsReverseOSkip < 1)
                    iSpawnIsReverseOSkip = 1;

                if (iCounter % iSpawnIsReverseOSkip == 0)
                {
                    float fDistance = (float)CAS.RandomInVisual.NextDouble() * 20f + 20f;
                    float fAngle = CAS.RandomInVisual.Next(1000) / 1000f;
                    fAngle *= 6.28318548f;
                    Vector2 v2 = Utility.RadiansToVector2(fAngle);
                    Vector2 v2Pos = xOwner.xTransform.v2Pos + v2 * fDistance;
                    Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Crystal_SlowEffectAppearParticle, -v2 * (fDistance / 24), 30));
                }
            }
            

            // While jumping, the rest of the AI is skipped. The early return also skips the
            // v2ServerPos copy at the end.
            if (v2SuperJumpDirection != Vector2.Zero)//super jump get me over this wall in one go
            {
                if (iJumpAirCounter > 0)
                    xOwner.xTransform.v2Pos += v2SuperJumpDirection * fJumpSpeed;
                if (iJumpAirCounter == 8)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 28));
                }


                iJumpAirCounter--;
                if (xShadowRC != null)
                {
                    fJumpYVelocity += 0.14f;
                    if (fJumpYVelocity > -1f && fJumpYVelocity < 0.1f)
                        fJumpYVelocity -= 0.06f;
                    else if (fJumpYVelocity >= 0.2f)
                        fJumpYVelocity += 0.15f;
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y += fJumpYVelocity;
                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0)
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                }
                else
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;


                if (iJumpAirCounter == 0)
                {
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    v2SuperJumpDirection = Vector2.Zero;
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 36));
                }

                return;
            }

            // Between decisions the boss keeps walking in v2RandMoveDir while the timer runs and
            // the animation allows movement.
            if (v2RandMoveDir != Vector2.Zero && iNextHardUpdate > 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                #region RandomMovement


                Move(v2RandMoveDir);



                #endregion
            }
            else if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {

                

                    if (xPlayerLockedOnto != null)
                    {
                        // A locked target more than 120 units away starts the jump wind-up
                        // (direction + 20) once 300 ticks have passed since the last launch. The
                        // target transform is stored for callback 4.
                        if (Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) > 120f)
                        {
                            if (iCounter > iCounterAtLastJump + 300)
                            {

                                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 20));
                                xTransformToJumpTo = xPlayerLockedOnto.xTransform;
                                return;
                            }
                        }
                    }
                







                if (iNextHardUpdate <= 0)
                {
                    Game1 game1 = Program.GetTheGame();
                    Random randomInLogic = Program.GetTheGame().randomInLogic;
                    var recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
                    float fClosestDistance = 50000f;
                    WorldActor xPlayerTarget = null;



                    // Picks the closest actor from the target list that is inside fAggroDistance.
                    // If none is found, the lock is cleared and the timer stays at or below zero,
                    // so the search runs again next tick. If one is found, the boss heads toward
                    // it for 32 ticks in state 1.
                    if (iMeriGoRound == 0)// check if anyone is near we h8 and we forget the closest
                    {
                        List<WorldActor> lxTargets = game1._Enemy_GetTargetList(this, true);
                        foreach (WorldActor current in lxTargets)
                        {
                            float fDistance = Vector2.Distance(current.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                            if (fDistance < fAggroDistance && fDistance < fClosestDistance)
                            {
                                xPlayerTarget = current;
                                fClosestDistance = fDistance;
                            }
                        }
                        xPlayerLockedOnto = xPlayerTarget;//aggros
                        if (xPlayerLockedOnto != null)
                        {
                            iNextHardUpdate = 32;
                            Vector2 v2 = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                            v2.Normalize();

                            v2RandMoveDir = v2;

                            iMeriGoRound = 1;
                            iCurrentAggroJumps = 1;
                        }

                    }
                    else if (iMeriGoRound == 1)
                    {

                        // The target is dropped when it is missing or beyond aggro range. The boss
                        // then faces its last move direction and goes back to searching right
                        // away.
                        if (xPlayerLockedOnto == null || Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) > fAggroDistance)
                        {
                            iMeriGoRound = 0;
                            iNextHardUpdate = 0;
                            xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir), Animation.CancelOptions.RestartIfPlaying);
                            return;
                        }
                        // Health marks depend on difficulty: 0.75 at setting 0; 0.8 and 0.4 at
                        // setting 1; 0.9, 0.6 and 0.3 otherwise. Only marks from index iBirdFlocks
                        // on are checked. For example, at setting 1 with 35% health and no swarms
                        // yet, the first mark triggers. After one swarm, 0.35 < 0.4 triggers
                        // again.
                        float healthMarks = xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP;



                        List<float> listHealthLoss;

                        if(CAS.DifficultySetting == 0)
                            listHealthLoss = new List<float> {.75f};
                        else if (CAS.DifficultySetting == 1)
                            listHealthLoss = new List<float> {.8f, .4f};
                        else
                            listHealthLoss = new List<float> { .9f, .6f, .3f };
                            {
                        
                        bool bTime = false;
                        for (int i = iBirdFlocks; i < listHealthLoss.Count; i++)
                            if (healthMarks < listHealthLoss[i])
                            {
                                bTime = true;
                            }
                        if (bTime == true)
                        {
                            // Plays the summon animation (direction + 16) and resets the spawn
                            // count to 0, which re-opens minion spawning for this cycle.
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 16));
                            iPumpkinsSpawnedThisCycle = 0;
                            return;
                        }
                            }



                        float fManhattanDistance = Utility.Vector2ManhattanLength(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                        // Attacks only when the Manhattan distance is under 40 and the offset from
                        // Utility.FindClosestStraightLine is shorter than 20. The attack animation
                        // is direction + 8 toward the target.
                        if (fManhattanDistance < fAttackDistance && Utility.FindClosestStraightLine(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos).Length() < 20f)
                        {
                            iMeriGoRound = 2;
                            iSubMeri = 0;
                            Vector2 v3 = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                            byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v3);
                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(byDir + 8));
                        }
                        else
                        {
                            // Otherwise the boss heads for a point 40 units past the target along
                            // the snapped direction from boss to target. For example, a boss at
                            // (0,0) and a target at (100,10) give the point (140,10). It walks
                            // there for 32 ticks using walk animation direction + 4.
                            Vector2 v4 = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                            v4.Normalize();
                            byte byDir2 = Utility.ConvertV2DirectionToClosestAnimationDirection(v4);
                            Vector2 v2AttackLine = Utility.AnimationDirectionToVector2(byDir2);
                            Vector2 v5 = xPlayerLockedOnto.xTransform.v2Pos + v2AttackLine * fAttackDistance;
                            iNextHardUpdate = 32;
                            v2RandMoveDir = Vector2.Normalize(v5 - xOwner.xTransform.v2Pos);
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4), Animation.CancelOptions.RestartIfPlaying);
                        }
                    }
                    else if (iMeriGoRound == 2)
                    {
                        // After an attack, the boss waits (3 - difficulty modifier) steps of 4
                        // ticks each; with modifier 0 that is 12 ticks. It then returns to state
                        // 0. These steps run only once the attack animation is move-cancellable.
                        if (iSubMeri < 3 - game1._Enemy_GetDifficultyModifier())
                        {
                            iSubMeri++;
                            iNextHardUpdate = 4;
                        }
                        else
                        {
                            iMeriGoRound = 0;
                            iNextHardUpdate = 0;
                        }
                    }
                    else if (iMeriGoRound == 100)
                    {
                        // Plays animation 2 once, then alternates every 10 or 11 ticks between
                        // animation 15 on odd steps and animation 3 on even steps. The step wraps
                        // back to 1 once an even step passes 6.
                        if (iSubMeri == 0)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                            iSubMeri++;
                            iNextHardUpdate = 10;
                        }
                        else
                        {
                            iSubMeri++;
                            iNextHardUpdate = 10;

                            if (iSubMeri % 2 == 0)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                                iNextHardUpdate = 11;
                                if (iSubMeri > 6)
                                    iSubMeri = 1;
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(15, Animation.CancelOptions.IgnoreIfPlaying);
                            }
                        }
                    }
                }
            }
            // Copies the local position to the server position after every update that reaches the
            // end.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

    }
}
